/*
 * Configures the Android side of the MvvmCross app: image loading and a single view-model cache
 * first, then platform services, the SQLite database, fragment view models, value converters and
 * Serilog logging. InitializeLastChance fixes the order: services first, then the database
 * environment, then fragment view models that resolve services already in the container. Database
 * start-up moves a legacy file into the databases folder, may stamp its user_version, registers
 * one connection service under two interfaces and blocks until the schema is applied. Failures in
 * the migration, version and schema steps do not stop start-up; each is stored in the static
 * PendingException, and the last one overwrites earlier ones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Threading.Tasks;
using Prinonor.Common.MvvmCross.Droid.Providers;
using Prinonor.Common.Sqlite;
using Prinonor.Common.Sqlite.Configurations;
using Prinonor.Common.Sqlite.Services;
using Prinonor.Common.Types.DeviceInfo;
using Prinonor.MvvmCross.Plugins.Localisation;
using Prinonor.MvvmCross.Plugins.Popup;
using Prinonor.MvvmCross.Plugins.Popup.Droid;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Converters;
using MvvmCross.IoC;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Views;
using PeltaVex.Core.Database;
using PeltaVex.Core.Services;
using PeltaVex.Core.ViewModels.Fragments;
using PeltaVex.Droid.Converters;
using PeltaVex.Droid.Services;
using PeltaVex.Droid.Services.Dialogs;
using PeltaVex.Droid.ViewPresenter;
using SQLiteNetExtensionsAsync;

namespace PeltaVex.Droid
{
    public class Setup : MvxAndroidSetup<Core.App>
    {
        /// <summary>
        /// Holds the most recent exception caught during database start-up; it stays null when
        /// every caught step succeeds.
        /// </summary>
        public static Exception PendingException { get; set; }

        protected override IMvxAndroidViewPresenter CreateViewPresenter()
        {
            // The presenter is built from the assemblies that hold the Android views.
            var presenter = new CustomViewPresenter(this.AndroidViewAssemblies);
            // Registered in the container so other code can resolve this same presenter instance.
            Mvx.IoCProvider.RegisterSingleton(presenter);
            return presenter;
        }

        protected override void InitializeFirstChance(IMvxIoCProvider iocProvider)
        {
            base.InitializeFirstChance(iocProvider);

            // The custom view-model cache is registered at the first-chance stage, before any of
            // the last-chance registrations run.
            iocProvider.RegisterSingleton<IMvxSingleViewModelCache>(new TallevioSingleViewModelCache());

            // Image loading keeps disk-cached images for three days, drops its memory cache on
            // out-of-memory, and logs verbosely.
            var config = new FFImageLoading.Config.Configuration
            {
                VerboseLogging = true,
                VerbosePerformanceLogging = true,
                VerboseMemoryCacheLogging = true,
                VerboseLoadingCancelledLogging = true,
                DiskCacheDuration = TimeSpan.FromDays(3),
                ClearMemoryCacheOnOutOfMemory = true
            };

            // The image service is initialised once here, before any view can request an image.
            FFImageLoading.ImageService.Instance.Initialize(config);
        }

        protected override void InitializeLastChance(IMvxIoCProvider iocProvider)
        {
            var ioc = Mvx.IoCProvider;

            // Registered before RegisterViewModelsForFragments runs, which resolves this crash
            // service to pass into each fragment view model.
            ioc.RegisterSingleton<ITallevioCrashlyticsService>(new TallevioCrashlyticsService());
            // Lazy registrations are constructed, with their dependencies injected, on first
            // resolve; the instance registrations around them are created right now.
            ioc.LazyConstructAndRegisterSingleton<IDeviceInfoProvider, DeviceInfoProvider>();
            ioc.RegisterSingleton<IDialogService>(new DialogService());
            ioc.RegisterSingleton<IOpenFilesService>(new OpenFilesService());
            ioc.LazyConstructAndRegisterSingleton<IPopupCreator, PopupCreator>();
            ioc.RegisterSingleton<ICryptoService>(new CryptoService());
            ioc.RegisterSingleton<IExportDataBaseService>(new ExportDataBaseService());
            ioc.RegisterSingleton<IPermissionService>(new PermissionService());
            ioc.RegisterSingleton<IPushDataService>(new Core.Services.PushDataService());
            ioc.LazyConstructAndRegisterSingleton<IAttachmentsService, AttachmentsService>();

            // Runs after the services above are registered and before the fragment view models are
            // built.
            InitializeDatabaseEnvironment();

            RegisterViewModelsForFragments();

            // Accepts a server certificate only when the platform reports no SSL policy errors.
            ServicePointManager.ServerCertificateValidationCallback += (sender, cert, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;

            base.InitializeLastChance(iocProvider);
        }

        private void RegisterViewModelsForFragments()
        {
            // IProvideDataService must already be in the container here, or this resolve fails.
            var syncService = Mvx.IoCProvider.Resolve<IProvideDataService>();
            var crashlyticsService = Mvx.IoCProvider.Resolve<ITallevioCrashlyticsService>();
            //Inject in TallevioSingleViewModelCache for not needing to pass viewModel through the bundle in Xamarin Fragment
            Mvx.IoCProvider.RegisterSingleton(
                new MainViewCurrentFragViewModel(syncService, crashlyticsService));
            // Each fragment view model gets the same sync and crash service instances.
            Mvx.IoCProvider.RegisterSingleton(
                new MainViewNextFragViewModel(syncService, crashlyticsService));
            Mvx.IoCProvider.RegisterSingleton(
                new MainViewBottomFragViewModel(syncService, crashlyticsService));
            Mvx.IoCProvider.RegisterSingleton(
                new PasswordForExportViewModel(syncService, crashlyticsService));
        }

        protected override void FillValueConverters(IMvxValueConverterRegistry registry)
        {
            // Binding expressions refer to converters by these names; AddOrOverwrite replaces any
            // converter already registered under the same name.
            registry.AddOrOverwrite("BoolToColor", new BoolToColorConverter());
            registry.AddOrOverwrite("DataToColor", new DataToColorConverter());
            registry.AddOrOverwrite("DataToText", new DataToTextConverter());
            registry.AddOrOverwrite("SpinnerIdToValue", new SpinnerIdToValueConverter());
            registry.AddOrOverwrite("VisibilityValue", new VisibilityValueConverter());
            registry.AddOrOverwrite("VisibilityBloodpressure", new VisibilityValueConverterBloodpressure());
            registry.AddOrOverwrite("BackgroundColor", new BackgroundColorConverter());
            registry.AddOrOverwrite("ClientNoReaColor", new ClientNoReaColorConverter());
            registry.AddOrOverwrite("MedLinkColor", new MedLinkColorConverter());
            registry.AddOrOverwrite("AttachmentsTranslateConverter", new AttachmentsTranslateConverter());
            registry.AddOrOverwrite("CarePlanningServiceConverter", new CarePlanningServiceConverter());
            registry.AddOrOverwrite("LongToFileSize", new LongToFileSizeConverter());
            registry.AddOrOverwrite("DateConverterForMessenger", new DateConverterForMessenger());
            registry.AddOrOverwrite("DateConverterForMessageTree", new DateConverterForMessageTree());
            registry.AddOrOverwrite("MessengerValueConverterLeft", new MessengerValueConverterLeft());
            registry.AddOrOverwrite("MessengerValueConverterRight", new MessengerValueConverterRight());
            registry.AddOrOverwrite("PulseColorConverter", new PulseColorConverter());
            registry.AddOrOverwrite("BloodpressureColorConverter", new BloodpressureColorConverter());
            registry.AddOrOverwrite("BloodsugarColorConverter", new BloodsugarColorConverter());
            registry.AddOrOverwrite("DateToText", new DateTimeToDateStringConverter());
            registry.AddOrOverwrite("BoolToText", new BoolToTextConverter());
        }

        protected override IEnumerable<Assembly> ValueConverterAssemblies
        {
            get
            {
                // Copies the base assemblies into a list so the localisation plugin can append its
                // own assemblies, letting its converters be discovered alongside the app's.
                var toReturn = base.ValueConverterAssemblies.ToList();

                Localisation.AddValueConverterAssemblies(toReturn);

                return toReturn;
            }
        }

        protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            base.FillTargetFactories(registry);
        }

        private void InitializeDatabaseEnvironment()
        {
            // The application data path is the root for both the legacy database file and the new
            // databases folder.
            var appInfoProvider = new PathInfoProvider(ApplicationContext, false);
            var appDataPath = appInfoProvider.ApplicationDataPath;
            var basepath = Prinonor.Common.IO.Path.Combine(appDataPath, "databases");
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(basepath);

            var dbConfig = new DatabaseConfiguration(basepath);
            Mvx.IoCProvider.RegisterSingleton<IDatabaseConfiguration>(dbConfig);

            var needsDbSwitchForVersionSupport = false;
            try
            {
                // When migration throws, the flag stays false, so the user_version step below is
                // skipped.
                needsDbSwitchForVersionSupport = MigrateLegacyDatabase(appDataPath, dbConfig, basepath);
            }
            catch (Exception ex)
            {
                PendingException = ex;
            }

            // Constructed after the configuration is registered, so a constructor dependency on it
            // can be satisfied.
            var connectionService = Mvx.IoCProvider.IoCConstruct<DatabaseConnectionService>();
            try
            {
                // Only true when an undersized main file was replaced by the legacy file.
                if (needsDbSwitchForVersionSupport)
                {
                    var con = connectionService.SetupConnection(null);
                    var version = con.ExecuteScalarAsync<int>("PRAGMA user_version").Result;
                    // A moved-in legacy file that reports user_version 0 is stamped 1; any other
                    // value is left as it is.
                    if (version == 0)
                    {
                        var setVersionResult = con.ExecuteScalarAsync<int>("PRAGMA user_version = 1").Result;
                    }
                    connectionService.CloseConnection(null);

                    // After the connection is closed, clearing the pool makes later connections
                    // open the file afresh.
                    SQLiteAsyncConnection.ResetPool();
                }
            }
            catch (Exception ex)
            {
                PendingException = ex;
            }

            // One instance serves both interfaces, which SetupDatabase relies on when it casts the
            // connection service to IDatabaseProvider.
            Mvx.IoCProvider.RegisterSingleton<IDatabaseProvider>(connectionService);
            Mvx.IoCProvider.RegisterSingleton<IDatabaseConnectionService>(connectionService);

            try
            {
                // Blocks start-up until the schema is applied; GetResult rethrows the task's own
                // exception rather than an AggregateException, so the catch records it directly.
                Task.Run(() => SetupDatabase(connectionService)).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                PendingException = ex;
            }
        }

        private async Task SetupDatabase(IDatabaseConnectionService connectionService)
        {
            var databaseProvider = (IDatabaseProvider)connectionService;
            Console.WriteLine(string.Format("Setup SetupDatabase connectionService.MainConnection == null: {0} ", databaseProvider.MainConnection == null));
            // The schema is applied only when no main connection exists yet.
            if (databaseProvider.MainConnection == null)
            {
                var con = connectionService.SetupConnection(null);
                // The schema manager covers all model types known to the database helper.
                var mainSchema = new TallevioSchemaManager(con, DataBaseHelper.GetAllModelTypes(), 56);
                // The progress handler is attached only for the duration of ApplySchema and
                // detached afterwards.
                mainSchema.ReportProgress += MainSchemaOnReportProgress;
                await connectionService.ApplySchema(mainSchema, null);
                mainSchema.ReportProgress -= MainSchemaOnReportProgress;
            }
        }

        private void MainSchemaOnReportProgress(TallevioSchemaManager.MigrationEvent migrationEvent)
        {
           
        }

        /// <summary>
        /// Returns true only when an existing main file under 250000 bytes was deleted and replaced
        /// by the legacy file. Cases: no legacy file gives false; no main file moves the legacy
        /// file and gives false; a 100000-byte main file is replaced, giving true; a 300000-byte
        /// main file is kept and the legacy file deleted, giving false. A throwing File.Move or
        /// final File.Delete propagates to the caller.
        /// </summary>
        private static bool MigrateLegacyDatabase(string appDataPath, IDatabaseConfiguration dbConfig, string basepath)
        {
            // check if legacy database exist
            // legacy database path
            var legacyDbPath = Path.Combine(appDataPath, "peltavex.sqlite3");

            bool legacyDbExists = File.Exists(legacyDbPath);

            if (!legacyDbExists)
            {
                //No legacy DB to move
                //No user_version switch needed
                return false;
            }

            // The main database file name comes from the configuration and is placed in the
            // databases folder.
            var newDbReference = dbConfig.DatabaseFilename("MAIN");
            newDbReference = Path.Combine(basepath, newDbReference);
            bool newDbExists = File.Exists(newDbReference);

            // if DB not exist move legacy DB
            if (!newDbExists)
            {
                // Nothing is overwritten here because the target was just checked to be absent.
                File.Move(legacyDbPath, newDbReference);

                //An existing DB was moved
                //No user_version switch needed
                return false;
            }

            // delete empty DB if exits and move legacy DB
            var fileInfo = new FileInfo(newDbReference);
            long bytes = fileInfo.Length;

            // delete empty DB if exist and move legacy DB
            if (bytes < 250000)
            {
                try
                {
                    // The undersized main file must be removed first, because File.Move fails when
                    // the target already exists.
                    File.Delete(newDbReference);
                }
                catch
                {
                    //couldn't delete DB file (locked by some service?)
                    //legacy DB is kept so it can be moved on a later start
                    return false;
                }

                File.Move(legacyDbPath, newDbReference);

                //An existing empty DB was moved
                //user_version switch needed
                return true;
            }

            //An existing valid DB was found, delete Legacy DB
            File.Delete(legacyDbPath);
            return false;
        }

        protected override Microsoft.Extensions.Logging.ILoggerProvider CreateLogProvider()
        {
            return new Serilog.Extensions.Logging.SerilogLoggerProvider();
        }

        protected override Microsoft.Extensions.Logging.ILoggerFactory CreateLogFactory()
        {
            // Sets the global Serilog logger with a Debug minimum level before the logger factory
            // is returned.
            Serilog.Log.Logger = new Serilog.LoggerConfiguration()
                         .MinimumLevel.Debug()
                         .CreateLogger();
            return new Serilog.Extensions.Logging.SerilogLoggerFactory();
        }
    }
}
