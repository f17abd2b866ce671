namespace PeltaVex.Core.Resources;

// App.xaml.cs and AppShell.xaml.cs (PeltaVex) imports this namespace but uses nothing from it; this class only makes it exist.
internal static class ResourcesNamespace
{
}
