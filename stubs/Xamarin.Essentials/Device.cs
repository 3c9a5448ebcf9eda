// Stand-in for Xamarin.Essentials (DeviceInfo, DevicePlatform, AppInfo, DeviceDisplay, Connectivity, FileSystem):
// the device the app runs on, described by the "device" section of settings.json and the device data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Xamarin.Essentials
{
    /// <summary>Reads the "device" section of the settings file (DRAVITIX_SETTINGS, else settings.json beside the program).</summary>
    static class DeviceSettings
    {
        static string loadedPath;
        static Dictionary<string, string> values = new Dictionary<string, string>();

        /// <summary>The device value named <paramref name="key"/>, or <paramref name="defaultValue"/>.</summary>
        public static string Get(string key, string defaultValue)
        {
            var path = Environment.GetEnvironmentVariable("DRAVITIX_SETTINGS");
            if (string.IsNullOrEmpty(path))
                path = Path.Combine(AppContext.BaseDirectory, "settings.json");
            lock (values)
            {
                if (path != loadedPath)
                {
                    loadedPath = path;
                    values = new Dictionary<string, string>();
                    if (File.Exists(path))
                    {
                        using var doc = JsonDocument.Parse(File.ReadAllText(path));
                        if (doc.RootElement.TryGetProperty("device", out var device))
                            foreach (var p in device.EnumerateObject())
                                values[p.Name] = p.Value.ToString();
                    }
                }
                return values.TryGetValue(key, out var value) && !string.IsNullOrEmpty(value) ? value : defaultValue;
            }
        }
    }

    /// <summary>An operating system family.</summary>
    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;

        DevicePlatform(string name)
        {
            this.name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        /// <summary>The platform with this name.</summary>
        public static DevicePlatform Create(string devicePlatform)
        {
            return new DevicePlatform(devicePlatform);
        }

        public bool Equals(DevicePlatform other)
        {
            return string.Equals(name, other.name, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            return obj is DevicePlatform other && Equals(other);
        }

        public override int GetHashCode()
        {
            return name == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(name);
        }

        public static bool operator ==(DevicePlatform left, DevicePlatform right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(DevicePlatform left, DevicePlatform right)
        {
            return !left.Equals(right);
        }

        public override string ToString()
        {
            return name ?? string.Empty;
        }
    }

    /// <summary>The device model and system (settings "device": model, manufacturer, os_version, platform).</summary>
    public static class DeviceInfo
    {
        public static string Model => DeviceSettings.Get("model", "unknown");

        public static string Manufacturer => DeviceSettings.Get("manufacturer", "unknown");

        public static string VersionString => DeviceSettings.Get("os_version", "0");

        public static DevicePlatform Platform => DevicePlatform.Create(DeviceSettings.Get("platform", "Android"));
    }

    /// <summary>The installed app's version (settings "device": app_version, app_build).</summary>
    public static class AppInfo
    {
        public static string VersionString => DeviceSettings.Get("app_version", "1.0.0");

        public static string BuildString => DeviceSettings.Get("app_build", "1");
    }

    /// <summary>Size and density of a screen.</summary>
    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        /// <summary>Width in pixels.</summary>
        public double Width { get; }

        /// <summary>Height in pixels.</summary>
        public double Height { get; }

        /// <summary>Pixels per device-independent unit.</summary>
        public double Density { get; }
    }

    /// <summary>The device's screen (a common phone: 1080 x 2400 px at density 2.625).</summary>
    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo { get; set; } = new DisplayInfo(1080, 2400, 2.625);
    }

    /// <summary>How far the network reaches.</summary>
    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    /// <summary>A kind of network connection.</summary>
    public enum ConnectionProfile
    {
        Unknown,
        Bluetooth,
        Cellular,
        Ethernet,
        WiFi
    }

    /// <summary>Network state after a change.</summary>
    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access, IEnumerable<ConnectionProfile> connectionProfiles)
        {
            NetworkAccess = access;
            ConnectionProfiles = connectionProfiles;
        }

        public NetworkAccess NetworkAccess { get; }

        public IEnumerable<ConnectionProfile> ConnectionProfiles { get; }
    }

    /// <summary>
    /// The network the device is on: settings device "network" (a <see cref="NetworkAccess"/> name,
    /// Internet when absent) over Wi-Fi unless set (the setters play a change of network and raise
    /// <see cref="ConnectivityChanged"/>).
    /// </summary>
    public static class Connectivity
    {
        static NetworkAccess? networkAccess;
        static IEnumerable<ConnectionProfile> connectionProfiles = new[] { ConnectionProfile.WiFi };

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        public static NetworkAccess NetworkAccess
        {
            get => networkAccess ?? Enum.Parse<NetworkAccess>(DeviceSettings.Get("network", "Internet"), true);
            set
            {
                networkAccess = value;
                ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(value, connectionProfiles));
            }
        }

        public static IEnumerable<ConnectionProfile> ConnectionProfiles
        {
            get => connectionProfiles;
            set
            {
                connectionProfiles = value;
                ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(NetworkAccess, connectionProfiles));
            }
        }
    }

    /// <summary>The app's folders, under the device data folder (LocalApplicationData).</summary>
    public static class FileSystem
    {
        public static string AppDataDirectory => Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create)).FullName;

        public static string CacheDirectory => Directory.CreateDirectory(Path.Combine(AppDataDirectory, "cache")).FullName;
    }
}
