// The device stand-in: it does the platform's part for the MAUI app and no more.
// This file installs the platform's services: the main-thread dispatcher, and Essentials' platform
// implementations, whose setters are internal on plain net10.0 and so are set by reflection (the
// host is the platform); app code keeps calling the static Essentials APIs.
using System.Collections.Concurrent;
using System.Reflection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Media;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using MauiDevicePlatform = Microsoft.Maui.Devices.DevicePlatform;

namespace PeltaVex.Host
{
    public static class DevicePlatform
    {
        private static readonly object Gate = new();

        /// <summary>The main thread (null before <see cref="Install"/>).</summary>
        public static HostDispatcher Dispatcher { get; private set; }

        /// <summary>The data directory of the last <see cref="Install"/>.</summary>
        public static string DataDirectory { get; private set; }

        /// <summary>Files and addresses the app asked the device to open (Launcher, Browser), in order.</summary>
        public static List<string> LaunchedFiles { get; } = new();

        /// <summary>Full paths of the files the app handed to the share sheet (Share), in order.</summary>
        public static List<string> SharedFiles { get; } = new();

        /// <summary>Full paths the next file/photo picks return, in order; empty = the user cancels the pick.</summary>
        public static ConcurrentQueue<string> PendingPickedFiles { get; } = new();

        /// <summary>
        /// Makes this process the app's device: idempotent; the dispatcher is made once, storage is
        /// (re)pointed at <paramref name="dataDirectory"/> when it differs from the last call's.
        /// </summary>
        public static void Install(string dataDirectory)
        {
            ArgumentException.ThrowIfNullOrEmpty(dataDirectory);
            dataDirectory = Path.GetFullPath(dataDirectory);
            lock (Gate)
            {
                if (Dispatcher == null)
                {
                    Dispatcher = new HostDispatcher();
                    DispatcherProvider.SetCurrent(Dispatcher);
                    SetInternal(typeof(MainThread), "SetCustomImplementation",
                        (Func<bool>)(() => !Dispatcher.IsDispatchRequired), (Action<Action>)(a => Dispatcher.Dispatch(a)));
                    SetInternal(typeof(AppInfo), "SetCurrent", HostAppInfo.Instance);
                    SetInternal(typeof(DeviceInfo), "SetCurrent", new HostDeviceInfo());
                    SetInternal(typeof(DeviceDisplay), "SetCurrent", HostDeviceDisplay.Instance);
                    SetInternal(typeof(Connectivity), "SetCurrent", HostConnectivity.Instance);
                    SetInternal(typeof(Launcher), "SetDefault", new HostLauncher());
                    SetInternal(typeof(Browser), "SetDefault", new HostLauncher());
                    SetInternal(typeof(Share), "SetDefault", new HostLauncher());
                    SetInternal(typeof(FilePicker), "SetDefault", new HostPicker());
                    SetInternal(typeof(MediaPicker), "SetDefault", new HostPicker());
                    SetInternal(typeof(Battery), "SetDefault", new HostBattery());
                }
                if (DataDirectory == dataDirectory)
                    return;
                Directory.CreateDirectory(dataDirectory);
                var preferences = new HostPreferences(Path.Combine(dataDirectory, "preferences.json"));
                SetInternal(typeof(Preferences), "SetDefault", preferences);
                SetInternal(typeof(SecureStorage), "SetDefault", new HostSecureStorage(Path.Combine(dataDirectory, "securestorage.json")));
                SetInternal(typeof(FileSystem), "SetCurrent", new HostFileSystem(dataDirectory));
                var tracking = new HostVersionTracking(preferences);
                SetInternal(typeof(VersionTracking), "SetDefault", tracking);
                tracking.Track();
                DataDirectory = dataDirectory;
            }
        }

        private static void SetInternal(Type type, string method, params object[] args)
        {
            var setter = type.GetMethod(method, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                ?? throw new MissingMethodException(type.FullName, method);
            setter.Invoke(null, args);
        }
    }

    public sealed class HostAppInfo : IAppInfo
    {
        public static HostAppInfo Instance { get; } = new();

        public string PackageName => "ch.peltavex.app";
        public string Name => "PeltaVex";
        public string VersionString => "1.0.0";
        public Version Version => new(1, 0, 0);
        public string BuildString => "1";
        public AppTheme RequestedTheme => AppTheme.Light;
        public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
        public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;

        /// <summary>
        /// Does nothing here; the Essentials version opens the app's page in the system settings.
        /// </summary>
        public void ShowSettingsUI()
        {
        }
    }

    /// <summary>Version tracking as Essentials does it: the versions and builds seen, kept in the preferences.</summary>
    public sealed class HostVersionTracking : IVersionTracking
    {
        private const string SharedName = "ch.peltavex.app.microsoft.maui.essentials.versiontracking";
        private readonly IPreferences _preferences;
        private List<string> _versions = new(), _builds = new();
        private bool _tracked;

        public HostVersionTracking(IPreferences preferences) => _preferences = preferences;

        public bool IsFirstLaunchEver { get; private set; }
        public bool IsFirstLaunchForCurrentVersion { get; private set; }
        public bool IsFirstLaunchForCurrentBuild { get; private set; }
        public string CurrentVersion => HostAppInfo.Instance.VersionString;
        public string CurrentBuild => HostAppInfo.Instance.BuildString;
        public string PreviousVersion => _versions.Count >= 2 ? _versions[^2] : null;
        public string PreviousBuild => _builds.Count >= 2 ? _builds[^2] : null;
        public string FirstInstalledVersion => _versions.FirstOrDefault();
        public string FirstInstalledBuild => _builds.FirstOrDefault();
        public IReadOnlyList<string> VersionHistory => _versions;
        public IReadOnlyList<string> BuildHistory => _builds;

        public void Track()
        {
            if (_tracked)
                return;
            _tracked = true;
            _versions = Read("VersionTracking.Versions");
            _builds = Read("VersionTracking.Builds");
            IsFirstLaunchEver = _versions.Count == 0 && _builds.Count == 0;
            IsFirstLaunchForCurrentVersion = !_versions.Contains(CurrentVersion);
            IsFirstLaunchForCurrentBuild = !_builds.Contains(CurrentBuild);
            if (IsFirstLaunchForCurrentVersion)
                _versions.Add(CurrentVersion);
            if (IsFirstLaunchForCurrentBuild)
                _builds.Add(CurrentBuild);
            _preferences.Set("VersionTracking.Versions", string.Join("|", _versions), SharedName);
            _preferences.Set("VersionTracking.Builds", string.Join("|", _builds), SharedName);
        }

        public bool IsFirstLaunchForVersion(string version) => version == CurrentVersion && IsFirstLaunchForCurrentVersion;

        public bool IsFirstLaunchForBuild(string build) => build == CurrentBuild && IsFirstLaunchForCurrentBuild;

        private List<string> Read(string key) =>
            (_preferences.Get<string>(key, null, SharedName) ?? "").Split('|', StringSplitOptions.RemoveEmptyEntries).ToList();
    }

    public sealed class HostDeviceInfo : IDeviceInfo
    {
        public string Model => "Host";
        public string Manufacturer => "PeltaVex";
        public string Name => "PeltaVex Host";
        public string VersionString => "14";
        public Version Version => new(14, 0);
        /// <summary>
        /// Fixed values: this stub always reports an Android 14 virtual phone (a tablet only when
        /// PELTAVEX_IDIOM is "Tablet"), where Essentials reports the real device.
        /// </summary>
        public MauiDevicePlatform Platform => MauiDevicePlatform.Android;
        public DeviceIdiom Idiom =>
            string.Equals(Environment.GetEnvironmentVariable("PELTAVEX_IDIOM"), "Tablet", StringComparison.OrdinalIgnoreCase)
                ? DeviceIdiom.Tablet
                : DeviceIdiom.Phone;
        public DeviceType DeviceType => DeviceType.Virtual;
    }

    public sealed class HostDeviceDisplay : IDeviceDisplay
    {
        public static HostDeviceDisplay Instance { get; } = new();

        private DisplayInfo _info = new(1080, 2340, 3, DisplayOrientation.Portrait, DisplayRotation.Rotation0, 60);

        /// <summary>
        /// Only stored: setting this does not keep any screen awake, unlike Essentials, which holds
        /// the display on while it is true.
        /// </summary>
        public bool KeepScreenOn { get; set; }

        public DisplayInfo MainDisplayInfo => _info;

        public event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged;

        /// <summary>Turns the stand-in device (raises MainDisplayInfoChanged).</summary>
        public void SetDisplayInfo(DisplayInfo info)
        {
            _info = info;
            MainDisplayInfoChanged?.Invoke(this, new DisplayInfoChangedEventArgs(info));
        }
    }

    public sealed class HostConnectivity : IConnectivity
    {
        public static HostConnectivity Instance { get; } = new();

        public IEnumerable<ConnectionProfile> ConnectionProfiles =>
            NetworkAccess == NetworkAccess.None ? Array.Empty<ConnectionProfile>() : new[] { ConnectionProfile.WiFi };

        public NetworkAccess NetworkAccess { get; private set; } = NetworkAccess.Internet;

        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        /// <summary>Switches the network off (<see cref="NetworkAccess.None"/>) or on; raises ConnectivityChanged on the main thread.</summary>
        public void SetNetworkAccess(NetworkAccess access)
        {
            if (access == NetworkAccess)
                return;
            NetworkAccess = access;
            void Raise() => ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs(access, ConnectionProfiles));
            if (DevicePlatform.Dispatcher is { IsDispatchRequired: true } dispatcher)
                dispatcher.Dispatch(Raise);
            else
                Raise();
        }
    }

    /// <summary>Opening files and addresses, and sharing: the device notes them and says what it would open.</summary>
    public sealed class HostLauncher : ILauncher, IBrowser, IShare
    {
        /// <summary>
        /// Always true here, where Essentials asks the system whether some app can handle the
        /// address.
        /// </summary>
        public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);

        public Task<bool> OpenAsync(Uri uri) => Open(uri.ToString());

        public Task<bool> OpenAsync(OpenFileRequest request) => Open(request.File.FullPath);

        public Task<bool> TryOpenAsync(Uri uri) => Open(uri.ToString());

        public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options) => Open(uri.ToString());

        public Task RequestAsync(ShareTextRequest request) => Shared(request.Text ?? request.Uri);

        public Task RequestAsync(ShareFileRequest request) => SharedFiles(request.File);

        public Task RequestAsync(ShareMultipleFilesRequest request) => SharedFiles(request.Files.ToArray());

        /// <summary>
        /// Nothing is opened: the request is only recorded and printed, and true is returned, where
        /// Essentials starts the app or browser that handles it.
        /// </summary>
        private static Task<bool> Open(string what)
        {
            lock (DevicePlatform.LaunchedFiles)
                DevicePlatform.LaunchedFiles.Add(what);
            Console.WriteLine($"[open] {what}");
            return Task.FromResult(true);
        }

        private static Task SharedFiles(params ShareFile[] files)
        {
            lock (DevicePlatform.SharedFiles)
                DevicePlatform.SharedFiles.AddRange(files.Select(f => f.FullPath));
            return Shared(string.Join(", ", files.Select(f => f.FullPath)));
        }

        /// <summary>
        /// Sharing shows no share sheet here; the text or file paths are only printed, and the task
        /// completes at once.
        /// </summary>
        private static Task Shared(string what)
        {
            Console.WriteLine($"[share] {what}");
            return Task.CompletedTask;
        }
    }

    /// <summary>File and photo picks: they return what the console's `file` command (or a test) queued.</summary>
    public sealed class HostPicker : IFilePicker, IMediaPicker
    {
        public bool IsCaptureSupported => true;

        /// <summary>
        /// The options are ignored, so file-type filters and titles have no effect, unlike
        /// Essentials, which limits the pick to the requested types.
        /// </summary>
        public Task<FileResult> PickAsync(PickOptions options = null) => Task.FromResult(Next());

        public Task<IEnumerable<FileResult>> PickMultipleAsync(PickOptions options = null) =>
            Task.FromResult<IEnumerable<FileResult>>(All());

        public Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) => Task.FromResult(Next());

        public Task<List<FileResult>> PickPhotosAsync(MediaPickerOptions options = null) => Task.FromResult(All());

        /// <summary>
        /// No camera is used: a capture returns the next queued path just as a pick does, and
        /// IsCaptureSupported is fixed to true.
        /// </summary>
        public Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) => Task.FromResult(Next());

        public Task<FileResult> PickVideoAsync(MediaPickerOptions options = null) => Task.FromResult(Next());

        public Task<List<FileResult>> PickVideosAsync(MediaPickerOptions options = null) => Task.FromResult(All());

        public Task<FileResult> CaptureVideoAsync(MediaPickerOptions options = null) => Task.FromResult(Next());

        private static FileResult Next()
        {
            if (!DevicePlatform.PendingPickedFiles.TryDequeue(out var path))
            {
                Console.WriteLine("[pick] cancelled (no file queued: use `file PATH`)");
                return null;
            }
            Console.WriteLine($"[pick] {path}");
            return HostFileResult.Create(path);
        }

        private static List<FileResult> All()
        {
            if (DevicePlatform.PendingPickedFiles.IsEmpty)
                return Next() is { } none ? new List<FileResult> { none } : null;
            var files = new List<FileResult>();
            while (DevicePlatform.PendingPickedFiles.TryDequeue(out var path))
            {
                Console.WriteLine($"[pick] {path}");
                files.Add(HostFileResult.Create(path));
            }
            return files;
        }
    }

    public sealed class HostBattery : IBattery
    {
        /// <summary>
        /// Fixed values: the battery always reads full on AC power with energy saver off, and both
        /// events ignore their handlers, so they never fire, unlike Essentials, which reports the
        /// device's battery and raises them on change.
        /// </summary>
        public double ChargeLevel => 1.0;
        public BatteryState State => BatteryState.Full;
        public BatteryPowerSource PowerSource => BatteryPowerSource.AC;
        public EnergySaverStatus EnergySaverStatus => EnergySaverStatus.Off;
        public event EventHandler<BatteryInfoChangedEventArgs> BatteryInfoChanged { add { } remove { } }
        public event EventHandler<EnergySaverStatusChangedEventArgs> EnergySaverStatusChanged { add { } remove { } }
    }
}
