using Microsoft.Extensions.DependencyInjection;

namespace PeltaVex.Infrastructure.Helpers;

/// <summary>
/// Gives classes that the container does not build (pages, popups, the data layer's helpers)
/// the app's services; the program's start sets <see cref="Services"/>.
/// </summary>
public static class ServiceHelper
{
    public static IServiceProvider Services { get; set; }

    public static T GetService<T>() => Services.GetService<T>();
}
