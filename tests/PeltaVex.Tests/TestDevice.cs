using PeltaVex.Core.Helpers;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Services;
using PeltaVex.Core.Services.Data;
using PeltaVex.Core.Services.Data.Providers;
using PeltaVex.Core.Services.Network;
using PeltaVex.Host;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Networking;
using DevicePlatform = PeltaVex.Host.DevicePlatform;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PeltaVex.Tests;

/// <summary>
/// A fresh device for one test: the host's platform services over an empty data folder, and the
/// app's data layer over a new database file in it.
/// </summary>
public sealed class TestDevice : IAsyncDisposable
{
    public string DataDirectory { get; } = Path.Combine(Path.GetTempPath(), $"peltavex-test-{Guid.NewGuid():N}");

    public ServiceProvider Services { get; }

    public TestDevice(bool online = false)
    {
        DevicePlatform.Install(DataDirectory);
        HostConnectivity.Instance.SetNetworkAccess(online ? NetworkAccess.Internet : NetworkAccess.None);
        var services = new ServiceCollection()
            .AddSingleton<ITallevioCrashlyticsService>(TallevioCrashlyticsService.Instance)
            .AddSingleton<IDatabaseService, DatabaseService>()
            .AddSingleton<ILocalStorageService, LocalStorageService>()
            .AddSingleton<ISettingsService, SettingsService>()
            .AddSingleton<banditoth.MAUI.DeviceId.Interfaces.IDeviceIdProvider, TestDeviceId>()
            .AddSingleton<INetworkDataService, NetworkDataService>()
            .AddSingleton<IDocumentService, DocumentService>()
            .AddSingleton<IExportDataService, ExportDataService>()
            .AddSingleton<IDataManagerService, DataManagerService>()
            .AddSingleton<ISyncDataService, SyncDataService>()
            .AddSingleton<IClientDataProviderService, ClientDataProviderService>()
            .AddSingleton<IVitalValuesDataProviderService, VitalValuesDataProviderService>()
            .AddSingleton<IMedicationDataProviderService, MedicationDataProviderService>()
            .AddSingleton<IProgressDataProviderService, ProgressDataProviderService>()
            .AddSingleton<IUrinetestDataProviderService, UrinetestDataProviderService>()
            .AddSingleton<IFallProtocolDataProviderService, FallProtocolDataProviderService>()
            .AddSingleton<IPainProtocolDataProviderService, PainProtocolDataProviderService>()
            .AddSingleton<IImportExportDataProviderService, ImportExportDataProviderService>()
            .AddSingleton<ICarePlanningDataProviderService, CarePlanningDataProviderService>()
            .AddSingleton<IWoundDocuDataProviderService, WoundDocuDataProviderService>()
            .AddSingleton<IBiographyDataProviderService, BiographyDataProviderService>()
            .AddSingleton<IServiceDataProviderService, ServiceDataProviderService>()
            .AddSingleton<IRaiServiceCodeDataProviderService, RaiServiceCodeDataProviderService>()
            .AddSingleton<IStaffDataProviderService, StaffDataProviderService>()
            .AddSingleton<ISpinnerDataProviderService, SpinnerDataProviderService>();
        Services = services.BuildServiceProvider();
        PeltaVex.Infrastructure.Helpers.ServiceHelper.Services = Services;
        DataBaseHelper.OpenDatabase(Get<IDatabaseService>()).GetAwaiter().GetResult();
    }

    public T Get<T>() => Services.GetRequiredService<T>();

    public async ValueTask DisposeAsync()
    {
        await Get<IDatabaseService>().DisposeAsync();
        await Services.DisposeAsync();
        Directory.Delete(DataDirectory, true);
    }

    private sealed class TestDeviceId : banditoth.MAUI.DeviceId.Interfaces.IDeviceIdProvider
    {
        public string GetDeviceId() => "test-device";
    }
}
