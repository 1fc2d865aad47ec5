// Stand-in for MAUI Essentials' storage: Preferences and SecureStorage kept in JSON files under Device.StorageDir
// (so they survive an app restart); ReadOnlyFile names a file on disk.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using Garmenix.Stubs;

namespace Microsoft.Maui.Storage
{
    /// <summary>A string dictionary kept in one JSON file of the storage folder.</summary>
    sealed class JsonStore
    {
        static readonly object Gate = new object();
        readonly string fileName;

        public JsonStore(string fileName) { this.fileName = fileName; }

        string FilePath => Path.Combine(Device.StorageDir, fileName);

        public T Use<T>(Func<Dictionary<string, string>, T> work, bool write)
        {
            lock (Gate)
            {
                var path = FilePath;
                var data = File.Exists(path)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
                    : new Dictionary<string, string>();
                var result = work(data);
                if (write)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllText(path, JsonSerializer.Serialize(data, new JsonSerializerOptions { WriteIndented = true }));
                }
                return result;
            }
        }
    }

    public static class Preferences
    {
        static JsonStore Store(string sharedName) => new JsonStore("preferences" + (string.IsNullOrEmpty(sharedName) ? "" : "." + sharedName) + ".json");

        public static void Remove(string key, string sharedName = null) => Store(sharedName).Use(d => d.Remove(key), true);

        public static T Get<T>(string key, T defaultValue, string sharedName = null) =>
            Store(sharedName).Use(d => d.TryGetValue(key, out var raw) && raw != null ? Parse(raw, defaultValue) : defaultValue, false);

        public static void Set<T>(string key, T value, string sharedName = null) =>
            Store(sharedName).Use(d =>
            {
                if (value == null) d.Remove(key);
                else d[key] = value is DateTime dt ? dt.ToString("o", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
                return true;
            }, true);

        static T Parse<T>(string raw, T defaultValue)
        {
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            try
            {
                if (type == typeof(DateTime)) return (T)(object)DateTime.Parse(raw, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                return (T)Convert.ChangeType(raw, type, CultureInfo.InvariantCulture);
            }
            catch (FormatException) { return defaultValue; }
        }
    }

    public static class SecureStorage
    {
        /// <summary>
        /// Values go into this file as plain text, unlike MAUI's SecureStorage, which encrypts each
        /// value with a key kept in the Android keystore.
        /// </summary>
        static readonly JsonStore Store = new JsonStore("securestorage.json");

        public static Task<string> GetAsync(string key) =>
            Task.FromResult(Store.Use(d => d.TryGetValue(key, out var v) ? v : null, false));

        public static Task SetAsync(string key, string value)
        {
            if (value == null) throw new ArgumentNullException(nameof(value));
            Store.Use(d => d[key] = value, true);
            return Task.CompletedTask;
        }

        public static bool Remove(string key) => Store.Use(d => d.Remove(key), true);
    }

    public abstract class FileBase
    {
        protected FileBase(string fullPath) { FullPath = fullPath; }
        public string FullPath { get; }
    }

    public class ReadOnlyFile : FileBase
    {
        public ReadOnlyFile(string fullPath) : base(fullPath) { }
    }
}
