/*
 * Sorts by name or date, each ascending or descending, and Name is the default as value 0.
 */
namespace PeltaVex.Core.ViewModels;

public enum SortingItemType
{
    Name,
    NameDescending,
    Date,
    DateDescending
}
