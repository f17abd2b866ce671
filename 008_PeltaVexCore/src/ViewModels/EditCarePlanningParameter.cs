using PeltaVex.Core.Models;

namespace PeltaVex.Core.ViewModels
{
    /// <summary>
    /// Immutable navigation payload: the edit mode and the care-planning entry to edit.
    /// </summary>
    public class EditCarePlanningParameter
    {
        public CarePlanningEditMode EditMode { get; }
        public CarePlanning Item { get; }
        public EditCarePlanningParameter(CarePlanningEditMode editMode, CarePlanning item)
        {
            EditMode = editMode;
            Item = item;
        }
    }
}
