using UraniumUI.Material.Controls;

namespace PeltaVex.Controls
{
    /// <summary>
    /// The app's date field.
    /// </summary>
    public class TallevioDatePickerField : DatePickerField
    {
    }
}
