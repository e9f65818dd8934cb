// Stand-in for Xamarin.Essentials: in-memory Preferences and SecureStorage (no keystore here), Launcher handed to the host, device and version facts set by the host.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        /// <summary>
        /// Kept in process memory only, unlike Xamarin.Essentials, which persists preferences to
        /// the platform store.
        /// </summary>
        public static readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public static string Get(string key, string defaultValue) => Values.TryGetValue(key, out var v) ? (string)v : defaultValue;
        public static bool Get(string key, bool defaultValue) => Values.TryGetValue(key, out var v) ? (bool)v : defaultValue;
        public static int Get(string key, int defaultValue) => Values.TryGetValue(key, out var v) ? (int)v : defaultValue;
        public static void Set(string key, string value) => Values[key] = value;
        public static void Set(string key, bool value) => Values[key] = value;
        public static void Set(string key, int value) => Values[key] = value;
        public static void Remove(string key) => Values.Remove(key);
        public static void Clear() => Values.Clear();
    }

    public static class SecureStorage
    {
        /// <summary>
        /// Plain strings in memory, whereas Xamarin.Essentials encrypts these with the Android
        /// Keystore or iOS Keychain.
        /// </summary>
        public static readonly Dictionary<string, string> Values = new Dictionary<string, string>();

        public static Task<string> GetAsync(string key) => Task.FromResult(Values.TryGetValue(key, out var v) ? v : null);
        public static Task SetAsync(string key, string value) { Values[key] = value; return Task.CompletedTask; }
    }

    public static class Launcher
    {
        public static Action<string> Host;

        /// <summary>
        /// Only passes the uri to Host, and does nothing when Host is null, instead of asking the
        /// OS to open it.
        /// </summary>
        public static Task OpenAsync(string uri) { Host?.Invoke(uri); return Task.CompletedTask; }
        public static Task OpenAsync(OpenFileRequest request) => OpenAsync(request.File.FullPath);
    }

    public class ReadOnlyFile
    {
        public ReadOnlyFile(string fullPath) { FullPath = fullPath; }
        public string FullPath { get; }
    }

    public class OpenFileRequest
    {
        public string Title { get; set; }
        public ReadOnlyFile File { get; set; }
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;
        DevicePlatform(string name) { this.name = name; }
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");
        public static DevicePlatform Unknown { get; } = new DevicePlatform("Unknown");
        public bool Equals(DevicePlatform other) => name == other.name;
        public override bool Equals(object obj) => obj is DevicePlatform p && Equals(p);
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
        public override string ToString() => name ?? "Unknown";
        public static bool operator ==(DevicePlatform a, DevicePlatform b) => a.Equals(b);
        public static bool operator !=(DevicePlatform a, DevicePlatform b) => !a.Equals(b);
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform { get; set; } = DevicePlatform.Unknown;
    }

    public static class VersionTracking
    {
        public static string CurrentVersion { get; set; } = "1.0.0";
    }
}
