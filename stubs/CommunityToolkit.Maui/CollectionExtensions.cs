// Stand-in for CommunityToolkit.Maui.Core's collection helper (the package is not served here):
// the app names the namespace CommunityToolkit.Maui.Core.Extensions (ProgressPopup,
// VitalValuesPage) for turning a sequence into an ObservableCollection.
using System.Collections.ObjectModel;

namespace CommunityToolkit.Maui.Core.Extensions
{
    public static class CollectionExtensions
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source) =>
            new(source ?? throw new ArgumentNullException(nameof(source)));
    }
}
