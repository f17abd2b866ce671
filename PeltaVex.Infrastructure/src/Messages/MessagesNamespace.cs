namespace PeltaVex.Infrastructure.Messages;

// AppShell.xaml.cs (PeltaVex) imports this namespace but uses nothing from it; this class only makes it exist.
internal static class MessagesNamespace
{
}
