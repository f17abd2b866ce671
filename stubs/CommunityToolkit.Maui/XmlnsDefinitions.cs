// Stand-in for CommunityToolkit.Maui's XAML namespace (the package is not served here), written
// from the app's XAML: xmlns:toolkit="http://schemas.microsoft.com/dotnet/2022/maui/toolkit" names
// Popup, TouchBehavior, IconTintColorBehavior, EventToCommandBehavior and the converters.
using Microsoft.Maui.Controls;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Views")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Behaviors")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Converters")]
