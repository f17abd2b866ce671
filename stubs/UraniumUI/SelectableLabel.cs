// Stand-in for UraniumUI's SelectableLabel (the package is not served here), written from the
// app's use only: ProgressListPage.xaml shows report texts in SelectableLabels (Text, Style,
// HorizontalTextAlignment, TextColor, IsVisible). It is a MAUI Label whose text the user may
// select and copy; here a Label.
namespace UraniumUI.Controls
{
    public class SelectableLabel : Label
    {
    }
}
