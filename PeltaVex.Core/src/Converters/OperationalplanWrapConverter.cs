/*
 * Wraps each Service in the list in a ServiceWrap tied to the given view model, keeping their
 * order; an empty list gives an empty list.
 */
using MvvmCross.Converters;
using MvvmCross.ViewModels;
using System.Collections.Generic;
using System.Linq;
using PeltaVex.Core.Models;
using PeltaVex.Core.ViewModels;

namespace PeltaVex.Core.Converters
{
    public class OperationalplanWrapConverter : MvxValueConverter
    {
        public List<ServiceWrap> ConvertToWrapperClass(List<Service> value, OperationalplanViewModel vm)
        {
            return value.Select(operationalplanItem => new ServiceWrap(operationalplanItem, vm)).ToList();
        }
    }
}
