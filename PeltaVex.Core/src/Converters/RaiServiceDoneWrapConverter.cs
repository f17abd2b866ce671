/*
 * Wraps one RaiServiceCode in a ServiceDoneWithChildrenWrap for the given
 * ServicesDoneListViewModel, passing both arguments straight through without checks.
 */
using MvvmCross.Converters;
using MvvmCross.ViewModels;
using PeltaVex.Core.Models;
using PeltaVex.Core.ViewModels;

namespace PeltaVex.Core.Converters
{
    public class RaiServiceDoneWrapConverter : MvxValueConverter
    {
        public ServiceDoneWithChildrenWrap ConvertToWrapperClass(RaiServiceCode value, ServicesDoneListViewModel vm)
        {
            return new ServiceDoneWithChildrenWrap(value, vm);
        }
    }
}
