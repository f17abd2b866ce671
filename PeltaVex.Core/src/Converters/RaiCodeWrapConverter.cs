/*
 * Wraps each RaiServiceCode in the list in a RaiServiceCodeWrap tied to the given view model,
 * keeping their order; an empty input gives an empty list, and a null input throws in Select.
 */
using MvvmCross.Converters;
using MvvmCross.ViewModels;
using System.Collections.Generic;
using System.Linq;
using PeltaVex.Core.Models;
using PeltaVex.Core.ViewModels;

namespace PeltaVex.Core.Converters
{
    public class RaiCodeWrapConverter : MvxValueConverter
    {
        public List<RaiServiceCodeWrap> ConvertToWrapperClass(List<RaiServiceCode> value, AdditionalServicesChildrenViewModel vm)
        {
            return value.Select(raiServiceCode => new RaiServiceCodeWrap(raiServiceCode, vm)).ToList();
        }
    }
}
