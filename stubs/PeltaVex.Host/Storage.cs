// The device stand-in: it does the platform's part for the MAUI app and no more.
// This file is the phone's storage as Essentials sees it: preferences and secure storage (kept in JSON
// files of the host's data directory, so they survive a restart of the host) and the app's directories.
using System.Globalization;
using System.Text.Json;
using Microsoft.Maui.Storage;

namespace PeltaVex.Host
{
    /// <summary>A thread-safe map of maps kept in one JSON file, written on every change.</summary>
    internal sealed class JsonFileStore
    {
        private readonly string _path;
        private readonly Dictionary<string, Dictionary<string, string>> _data;

        public JsonFileStore(string path)
        {
            _path = path;
            _data = File.Exists(path)
                ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(path)) ?? new()
                : new();
        }

        public string Get(string map, string key)
        {
            lock (_data)
                return _data.TryGetValue(map ?? "", out var m) && m.TryGetValue(key, out var v) ? v : null;
        }

        public bool Contains(string map, string key)
        {
            lock (_data)
                return _data.TryGetValue(map ?? "", out var m) && m.ContainsKey(key);
        }

        public void Set(string map, string key, string value)
        {
            lock (_data)
            {
                if (!_data.TryGetValue(map ?? "", out var m))
                    _data[map ?? ""] = m = new();
                m[key] = value;
                Save();
            }
        }

        public bool Remove(string map, string key)
        {
            lock (_data)
            {
                var removed = _data.TryGetValue(map ?? "", out var m) && m.Remove(key);
                if (removed)
                    Save();
                return removed;
            }
        }

        public void Clear(string map)
        {
            lock (_data)
            {
                if (_data.Remove(map ?? ""))
                    Save();
            }
        }

        private void Save()
        {
            var temp = _path + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(_data, new JsonSerializerOptions { WriteIndented = true }));
            File.Move(temp, _path, true);
        }
    }

    public sealed class HostPreferences : IPreferences
    {
        private readonly JsonFileStore _store;

        public HostPreferences(string file) => _store = new JsonFileStore(file);

        public bool ContainsKey(string key, string sharedName = null) => _store.Contains(sharedName, key);

        public void Remove(string key, string sharedName = null) => _store.Remove(sharedName, key);

        public void Clear(string sharedName = null) => _store.Clear(sharedName);

        /// <summary>
        /// Any value that is not null is stored here as invariant text, and Get converts it back
        /// with Convert.ChangeType, so types beyond the ones MAUI Preferences supports are kept;
        /// MAUI throws NotSupportedException for them.
        /// </summary>
        public void Set<T>(string key, T value, string sharedName = null)
        {
            if (value == null)
            {
                _store.Remove(sharedName, key);
                return;
            }
            var text = value switch
            {
                DateTime d => d.ToBinary().ToString(CultureInfo.InvariantCulture),
                DateTimeOffset d => d.ToString("O", CultureInfo.InvariantCulture),
                IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
                _ => value.ToString(),
            };
            _store.Set(sharedName, key, text);
        }

        public T Get<T>(string key, T defaultValue, string sharedName = null)
        {
            var text = _store.Get(sharedName, key);
            if (text == null)
                return defaultValue;
            try
            {
                var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                object value = type == typeof(string) ? text
                    : type == typeof(DateTime) ? DateTime.FromBinary(long.Parse(text, CultureInfo.InvariantCulture))
                    : type == typeof(DateTimeOffset) ? DateTimeOffset.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind)
                    : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                return (T)value;
            }
            catch (FormatException)
            {
                return defaultValue;
            }
        }
    }

    /// <summary>Secure storage of the stand-in device: a JSON file of the data directory (not encrypted).</summary>
    public sealed class HostSecureStorage : ISecureStorage
    {
        private const string Map = "secure";
        private readonly JsonFileStore _store;

        public HostSecureStorage(string file) => _store = new JsonFileStore(file);

        public Task<string> GetAsync(string key) => Task.FromResult(_store.Get(Map, key));

        public Task SetAsync(string key, string value)
        {
            ArgumentNullException.ThrowIfNull(value);
            _store.Set(Map, key, value);
            return Task.CompletedTask;
        }

        public bool Remove(string key) => _store.Remove(Map, key);

        public void RemoveAll() => _store.Clear(Map);
    }

    public sealed class HostFileSystem : IFileSystem
    {
        public HostFileSystem(string dataDirectory)
        {
            // The app data and cache directories are folders under the host's data directory,
            // created when this object is built, instead of the platform's app-specific locations.
            AppDataDirectory = Directory.CreateDirectory(Path.Combine(dataDirectory, "appdata")).FullName;
            CacheDirectory = Directory.CreateDirectory(Path.Combine(dataDirectory, "cache")).FullName;
        }

        public string CacheDirectory { get; }

        public string AppDataDirectory { get; }

        /// <summary>The app package's files are those next to the host's program (or under Resources/Raw there).</summary>
        public Task<Stream> OpenAppPackageFileAsync(string filename)
        {
            var path = Find(filename) ?? throw new FileNotFoundException($"No app package file '{filename}' in {AppContext.BaseDirectory}", filename);
            return Task.FromResult<Stream>(File.OpenRead(path));
        }

        public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(Find(filename) != null);

        private static string Find(string filename)
        {
            ArgumentNullException.ThrowIfNull(filename);
            var name = filename.Replace('\\', '/');
            return new[] { Path.Combine(AppContext.BaseDirectory, name), Path.Combine(AppContext.BaseDirectory, "Resources", "Raw", name) }
                .FirstOrDefault(File.Exists);
        }
    }
}
