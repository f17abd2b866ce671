namespace PeltaVex.Controls
{
    /// <summary>
    /// Holds a page's content so that the fields stay above the on-screen keyboard; the platform
    /// resizes the window for the keyboard (WindowSoftInputModeAdjust.Resize), so the view only
    /// holds its content.
    /// </summary>
    public class KeyboardAwareContentView : ContentView
    {
    }
}
