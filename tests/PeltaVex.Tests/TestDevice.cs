using Microsoft.Maui.Hosting;
using Microsoft.Maui.Networking;
using PeltaVex.Host;
using PeltaVex.Infrastructure.Interfaces;
using DevicePlatform = PeltaVex.Host.DevicePlatform;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PeltaVex.Tests;

/// <summary>
/// A fresh device for one test: the host's platform services over an empty data folder, and the
/// program's own services as MauiProgram composes them, over a new database file in it.
/// </summary>
public sealed class TestDevice : IAsyncDisposable
{
    public string DataDirectory { get; } = Path.Combine(Path.GetTempPath(), $"peltavex-test-{Guid.NewGuid():N}");

    public IServiceProvider Services { get; }

    public TestDevice(bool online = false)
    {
        DevicePlatform.Install(DataDirectory);
        HostConnectivity.Instance.SetNetworkAccess(online ? NetworkAccess.Internet : NetworkAccess.None);
        Services = MauiProgram.CreateMauiApp().Services;
    }

    public T Get<T>() => Services.GetRequiredService<T>();

    /// <summary>
    /// Waits up to ten seconds for something the app does in the background; false if it never came.
    /// </summary>
    public static async Task<bool> Until(Func<bool> condition)
    {
        for (var end = DateTime.UtcNow.AddSeconds(10); !condition(); await Task.Delay(50))
        {
            if (DateTime.UtcNow > end)
                return false;
        }
        return true;
    }

    public async ValueTask DisposeAsync()
    {
        await Get<IDatabaseService>().DisposeAsync();
        Directory.Delete(DataDirectory, true);
    }
}
