// Stand-in for the XAML namespaces of the UraniumUI and UraniumUI.Material packages (not served
// here), written from the app's XAML: pages use xmlns ".../uraniumui/material" for TextField,
// TimePickerField, RadioButtonGroupView, RadioButton and TextFieldPasswordShowHideAttachment, and
// ".../uraniumui" for SelectableLabel.
using Microsoft.Maui.Controls;

[assembly: XmlnsDefinition("http://schemas.enisn-projects.io/dotnet/maui/uraniumui/material", "UraniumUI.Material.Controls")]
[assembly: XmlnsDefinition("http://schemas.enisn-projects.io/dotnet/maui/uraniumui", "UraniumUI.Controls")]
