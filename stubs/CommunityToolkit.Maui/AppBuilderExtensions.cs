// Stand-in for CommunityToolkit.Maui's set-up call (the package is not served here): the app's
// MauiProgram calls builder.UseMauiCommunityToolkit(). The stand-in's views, behaviors and
// converters are plain MAUI types and need nothing registered.
namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
    }
}
