/*
 * Turns a list of Document models into DocumentWrap items, each tied to the same
 * ClientdataCoreDataViewModel.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using MvvmCross.Converters;
using MvvmCross.Plugin.Color;
using PeltaVex.Core.Models;
using PeltaVex.Core.ViewModels.Fragments;

namespace PeltaVex.Core.Converters
{
    public class DocumentWrapConverter : MvxValueConverter
    {
        public List<DocumentWrap> ConvertToWrapperClass(List<Document> value, ClientdataCoreDataViewModel vm)
        {
            // Order and count are kept, and a null list makes Select throw.
            return value.Select(operationalplanItem => new DocumentWrap(operationalplanItem, vm)).ToList();
        }
    }
}
