/*
 * Wraps one RaiServiceCode in a ServiceWithChildrenWrap bound to the given
 * ClientdataAdditionalServiceViewModel, passing both arguments straight through.
 */
using MvvmCross.Converters;
using MvvmCross.ViewModels;
using PeltaVex.Core.Models;
using PeltaVex.Core.ViewModels.Fragments;

namespace PeltaVex.Core.Converters
{
    public class RaiServiceWrapConverter : MvxValueConverter
    {
        public ServiceWithChildrenWrap ConvertToWrapperClass(RaiServiceCode value, ClientdataAdditionalServiceViewModel vm)
        {
            return new ServiceWithChildrenWrap(value, vm);
        }
    }
}
