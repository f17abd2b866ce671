using UraniumUI.Material.Controls;

namespace PeltaVex.Controls
{
    /// <summary>
    /// A text field for numbers: it opens the numeric keyboard.
    /// </summary>
    public class TallevioNumericTextField : TextField
    {
        public TallevioNumericTextField()
        {
            Keyboard = Keyboard.Numeric;
        }
    }
}
