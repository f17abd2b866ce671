using Firebase.Messaging;
using banditoth.MAUI.DeviceId.Interfaces;
using CommunityToolkit.Maui;
using Maui.Tabs;
using Mopups.Hosting;
using PeltaVex.Core.Helpers;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Services;
using PeltaVex.Core.Services.Data;
using PeltaVex.Core.Services.Data.Providers;
using PeltaVex.Core.Services.Network;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Infrastructure.Helpers;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Services;
using PeltaVex.Infrastructure.ViewModels;
using PeltaVex.Pages.Base;
using PeltaVex.Platforms.Android;
using PeltaVex.Services;

namespace PeltaVex;

/// <summary>
/// The program's start: the app, its toolkits, its pages, view models and services, and the
/// opened database.
/// </summary>
public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder
            .UseMauiApp<App>()
            .UseMauiCommunityToolkit()
            .ConfigureMopups()
            .UseSharpnadoTabs();
        // The icon font (alias MaterialDesignIcons) is not part of the tree; its glyphs are drawn
        // with the default font.

        RegisterServices(builder.Services);
        RegisterPagesAndViewModels(builder.Services);

        var app = builder.Build();
        ServiceHelper.Services = app.Services;

        // Off the calling thread, so that a caller on the main thread does not wait on itself.
        var databaseService = app.Services.GetRequiredService<IDatabaseService>();
        Task.Run(() => DataBaseHelper.OpenDatabase(databaseService)).GetAwaiter().GetResult();

        return app;
    }

    private static void RegisterServices(IServiceCollection services)
    {
        services.AddSingleton<ITallevioCrashlyticsService>(TallevioCrashlyticsService.Instance);
        services.AddSingleton<IDatabaseService, DatabaseService>();
        services.AddSingleton<ILocalStorageService, LocalStorageService>();
        services.AddSingleton<ISettingsService, SettingsService>();
        services.AddSingleton<IDeviceIdProvider, DeviceIdProvider>();

        services.AddSingleton<INetworkDataService, NetworkDataService>();
        services.AddSingleton<IInfoBackendApiService, InfoBackendApiService>();
        services.AddSingleton<IDocumentService, DocumentService>();
        services.AddSingleton<IOpenFilesService, OpenFilesService>();
        services.AddSingleton<IExportDataBaseService, ExportDataBaseService>();
        services.AddSingleton<ExportDataService>();
        services.AddSingleton<IExportDataService>(sp => sp.GetRequiredService<ExportDataService>());
        services.AddSingleton<IUploadAttachmentsService>(sp => sp.GetRequiredService<ExportDataService>());
        services.AddSingleton<IProgressImagesService, ProgressImagesService>();
        services.AddSingleton<IAttachmentsService, AttachmentsService>();
        services.AddSingleton<ISyncDataService, SyncDataService>();
        services.AddSingleton<IDataManagerService, DataManagerService>();

        services.AddSingleton<IBiographyDataProviderService, BiographyDataProviderService>();
        services.AddSingleton<ICarePlanningDataProviderService, CarePlanningDataProviderService>();
        services.AddSingleton<IClientDataProviderService, ClientDataProviderService>();
        services.AddSingleton<IFallProtocolDataProviderService, FallProtocolDataProviderService>();
        services.AddSingleton<IImportExportDataProviderService, ImportExportDataProviderService>();
        services.AddSingleton<IMedicationDataProviderService, MedicationDataProviderService>();
        services.AddSingleton<IMessagesDataProviderService, MessagesDataProviderService>();
        services.AddSingleton<IPainProtocolDataProviderService, PainProtocolDataProviderService>();
        services.AddSingleton<IProgressDataProviderService, ProgressDataProviderService>();
        services.AddSingleton<IRaiServiceCodeDataProviderService, RaiServiceCodeDataProviderService>();
        services.AddSingleton<IServiceDataProviderService, ServiceDataProviderService>();
        services.AddSingleton<ISpinnerDataProviderService, SpinnerDataProviderService>();
        services.AddSingleton<IStaffDataProviderService, StaffDataProviderService>();
        services.AddSingleton<IUrinetestDataProviderService, UrinetestDataProviderService>();
        services.AddSingleton<IVitalValuesDataProviderService, VitalValuesDataProviderService>();
        services.AddSingleton<IWoundDocuDataProviderService, WoundDocuDataProviderService>();

        // The navigation service subscribes to the shell when it is built, so it is first asked
        // for by a page's view model, after the window holds the shell.
        services.AddSingleton<ITallevioNavigationService, TallevioNavigationService>();
        services.AddSingleton<ITallevioDialogService, TallevioDialogService>();

        // The push service; the device hands it the messages and tokens.
        services.AddSingleton<FirebaseMessagingService, TallevioFirebaseMessagingService>();
    }

    /// <summary>
    /// App and AppShell, the route pages (Shell builds them through the container, by
    /// constructor) and every view model of PeltaVex.Core, popups' included.
    /// </summary>
    private static void RegisterPagesAndViewModels(IServiceCollection services)
    {
        // UseMauiApp registers the app as IApplication; App is the same instance.
        services.AddSingleton(sp => (App)sp.GetRequiredService<IApplication>());
        services.AddSingleton<AppShell>();

        var pages = typeof(MauiProgram).Assembly.GetTypes()
            .Where(t => t.IsClass && !t.IsAbstract && typeof(TallevioContentPage).IsAssignableFrom(t)
                        && t.Namespace?.StartsWith("PeltaVex.Pages", StringComparison.Ordinal) == true
                        && t.Namespace != typeof(TallevioContentPage).Namespace);
        foreach (var page in pages)
        {
            services.AddTransient(page);
        }

        var viewModels = typeof(BaseNavigationViewModel).Assembly.GetTypes()
            .Where(t => t.IsClass && !t.IsAbstract && typeof(BaseViewModel).IsAssignableFrom(t)
                        && t.Namespace != typeof(BaseNavigationViewModel).Namespace);
        foreach (var viewModel in viewModels)
        {
            services.AddTransient(viewModel);
        }
    }
}
