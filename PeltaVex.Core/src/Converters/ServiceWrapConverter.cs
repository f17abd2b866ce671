/*
 * Wraps one Service in a ServiceWithChildrenWrap bound to the given fragment view model; the
 * plain-Service counterpart of RaiServiceWrapConverter.
 */
using MvvmCross.Converters;
using MvvmCross.ViewModels;
using PeltaVex.Core.Models;
using PeltaVex.Core.ViewModels.Fragments;

namespace PeltaVex.Core.Converters
{
    public class ServiceWrapConverter : MvxValueConverter
    {
        public ServiceWithChildrenWrap ConvertToWrapperClass(Service value, ClientdataAdditionalServiceViewModel vm)
        {
            return new ServiceWithChildrenWrap(value, vm);
        }
    }
}
