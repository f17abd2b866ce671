using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Enums;

namespace PeltaVex.Core.ViewModels;

/// <summary>
/// Immutable navigation payload: the mode of the care planning page and its entry (none to add).
/// </summary>
public class EditCarePlanningParameter
{
    public CareDocumentsViewMode EditMode { get; }
    public CarePlanning Item { get; }
    public EditCarePlanningParameter(CareDocumentsViewMode editMode, CarePlanning item)
    {
        EditMode = editMode;
        Item = item;
    }
}
