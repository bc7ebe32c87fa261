// Stand-in for MAUI Essentials (DeviceInfo, AppInfo, Preferences, SecureStorage, Launcher), which
// throw on plain net10.0. Preferences and SecureStorage keep their values in JSON files in the data
// folder (setting Maui:DataFolder); this stand-in plays the Windows desktop it was written for.
using System.Reflection;
using System.Text.Json;

namespace Microsoft.Maui.Devices
{
    public readonly record struct DeviceIdiom(string Name)
    {
        public static DeviceIdiom Phone { get; } = new("Phone");
        public static DeviceIdiom Tablet { get; } = new("Tablet");
        public static DeviceIdiom Desktop { get; } = new("Desktop");
        public static DeviceIdiom TV { get; } = new("TV");
        public static DeviceIdiom Unknown { get; } = new("Unknown");
        public override string ToString() => Name;
    }

    public readonly record struct DevicePlatform(string Name)
    {
        public static DevicePlatform WinUI { get; } = new("WinUI");
        public override string ToString() => Name;
    }

    public sealed class DeviceInfo
    {
        public static DeviceInfo Current { get; } = new();
        public DeviceIdiom Idiom => DeviceIdiom.Desktop;
        public DevicePlatform Platform => DevicePlatform.WinUI;
        public string Name => Environment.MachineName;
    }
}

namespace Microsoft.Maui.ApplicationModel
{
    public sealed class AppInfo
    {
        public static AppInfo Current { get; } = new();

        public string VersionString
            => (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version?.ToString(3) ?? "1.0.0";
    }

    /// <summary>Opening an address in the system browser is printed for the person at the console.</summary>
    public sealed class Launcher
    {
        public static Launcher Default { get; } = new();

        /// <summary>
        /// MAUI's Launcher opens the address in the default browser and can report false; this stub
        /// only prints it and always returns true.
        /// </summary>
        public Task<bool> OpenAsync(Uri uri)
        {
            Console.WriteLine($"Open in the browser: {uri.AbsoluteUri}");
            return Task.FromResult(true);
        }
    }
}

namespace Microsoft.Maui.Storage
{
    /// <summary>A string dictionary kept in one JSON file of the data folder.</summary>
    internal sealed class EssentialsFiles(string fileName)
    {
        public static string Folder { get; set; } = Environment.GetEnvironmentVariable("Maui__DataFolder")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "POS.Hybrid");

        private readonly object _gate = new();

        private string FilePath => Path.Combine(Folder, fileName);

        public string? Read(string key)
        {
            lock (_gate) return Load().GetValueOrDefault(key);
        }

        public bool Write(string key, string? value)
        {
            lock (_gate)
            {
                var values = Load();
                var changed = value is null ? values.Remove(key) : true;
                if (value is not null) values[key] = value;
                Directory.CreateDirectory(Folder);
                File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
                return changed;
            }
        }

        private Dictionary<string, string> Load()
            => File.Exists(FilePath)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? new()
                : new();
    }

    public sealed class Preferences
    {
        private readonly EssentialsFiles _file = new("preferences.json");

        public static Preferences Default { get; } = new();

        public string Get(string key, string defaultValue) => _file.Read(key) ?? defaultValue;

        public void Set(string key, string value) => _file.Write(key, value);

        public void Remove(string key) => _file.Write(key, null);
    }

    /// <summary>
    /// MAUI's SecureStorage on Windows encrypts each value before storing it; this stub writes
    /// values as plain text into secure-storage.json, the same way Preferences does.
    /// </summary>
    public sealed class SecureStorage
    {
        private readonly EssentialsFiles _file = new("secure-storage.json");

        public static SecureStorage Default { get; } = new();

        public Task<string?> GetAsync(string key) => Task.FromResult(_file.Read(key));

        public Task SetAsync(string key, string value)
        {
            _file.Write(key, value);
            return Task.CompletedTask;
        }

        public bool Remove(string key) => _file.Write(key, null);
    }
}
