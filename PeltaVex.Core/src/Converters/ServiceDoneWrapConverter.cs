/*
 * Counterpart of RaiServiceDoneWrapConverter for a plain Service, giving a
 * ServiceDoneWithChildrenWrap tied to the done-list view model.
 */
using MvvmCross.Converters;
using MvvmCross.ViewModels;
using PeltaVex.Core.Models;
using PeltaVex.Core.ViewModels;

namespace PeltaVex.Core.Converters
{
    public class ServiceDoneWrapConverter : MvxValueConverter
    {
        public ServiceDoneWithChildrenWrap ConvertToWrapperClass(Service value, ServicesDoneListViewModel vm)
        {
            return new ServiceDoneWithChildrenWrap(value, vm);
        }
    }
}
