// Stand-in for android.content.SharedPreferences: key/value data kept in a JSON file under Device.StorageDir.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Garmenix.Stubs;

namespace Android.Content
{
    public interface ISharedPreferences
    {
        ISharedPreferencesEditor Edit();
        string GetString(string key, string defValue);
        bool GetBoolean(string key, bool defValue);
        bool Contains(string key);
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor Remove(string key);
        bool Commit();
        void Apply();
    }

    /// <summary>One preferences file; values are strings, booleans and numbers.</summary>
    sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> open = new Dictionary<string, SharedPreferences>();
        readonly string file;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        SharedPreferences(string name)
        {
            file = Path.Combine(Device.StorageDir, "shared_prefs", name + ".json");
            if (!File.Exists(file)) return;
            using var doc = JsonDocument.Parse(File.ReadAllText(file));
            foreach (var p in doc.RootElement.EnumerateObject())
                values[p.Name] = p.Value.ValueKind switch
                {
                    JsonValueKind.String => p.Value.GetString(),
                    JsonValueKind.True => true,
                    JsonValueKind.False => false,
                    JsonValueKind.Number => p.Value.TryGetInt32(out var i) ? i : p.Value.TryGetInt64(out var l) ? l : (object)p.Value.GetSingle(),
                    _ => null,
                };
        }

        public static SharedPreferences Open(string name)
        {
            lock (open)
            {
                if (!open.TryGetValue(name, out var p)) open[name] = p = new SharedPreferences(name);
                return p;
            }
        }

        public bool Contains(string key) { lock (values) return values.ContainsKey(key); }
        public string GetString(string key, string defValue) { lock (values) return values.TryGetValue(key, out var v) && v is string s ? s : defValue; }
        public bool GetBoolean(string key, bool defValue) { lock (values) return values.TryGetValue(key, out var v) && v is bool b ? b : defValue; }
        public ISharedPreferencesEditor Edit() => new Editor(this);

        void Save(Dictionary<string, object> changes, List<string> removals, bool clear)
        {
            lock (values)
            {
                if (clear) values.Clear();
                foreach (var k in removals) values.Remove(k);
                foreach (var kv in changes) values[kv.Key] = kv.Value;
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, JsonSerializer.Serialize(values));
            }
        }

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences owner;
            readonly Dictionary<string, object> changes = new Dictionary<string, object>();
            readonly List<string> removals = new List<string>();
            bool clear;
            public Editor(SharedPreferences owner) { this.owner = owner; }
            ISharedPreferencesEditor Put(string key, object value) { removals.Remove(key); changes[key] = value; return this; }
            public ISharedPreferencesEditor PutString(string key, string value) => value == null ? Remove(key) : Put(key, value);
            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
            public ISharedPreferencesEditor Remove(string key) { changes.Remove(key); removals.Add(key); return this; }
            /// <summary>
            /// Reports true or throws; Android returns false when the write fails.
            /// </summary>
            public bool Commit() { owner.Save(changes, removals, clear); return true; }
            /// <summary>
            /// Writes the file before returning, as Commit does. Android updates memory at once and
            /// writes in the background.
            /// </summary>
            public void Apply() => owner.Save(changes, removals, clear);
        }
    }
}
