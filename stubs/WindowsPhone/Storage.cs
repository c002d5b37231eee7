// Stand-in for the phone's IsolatedStorageSettings, DesignerProperties and System.Net.HttpUtility (Silverlight locations).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using Newtonsoft.Json;

namespace System.IO.IsolatedStorage
{
    /// <summary>The app's settings, kept in a file of the isolated store; values come back as the same CLR types.</summary>
    public sealed class IsolatedStorageSettings
    {
        private const string FileName = "__ApplicationSettings";
        private static IsolatedStorageSettings settings;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static IsolatedStorageSettings ApplicationSettings
        {
            get { return settings ?? (settings = Load()); }
        }

        internal static bool IsLoaded
        {
            get { return settings != null; }
        }

        public object this[string key]
        {
            get { lock (values) return values[key]; }
            set { lock (values) values[key] = value; }
        }

        public int Count { get { return values.Count; } }
        public ICollection<string> Keys { get { return values.Keys; } }
        public bool Contains(string key) { lock (values) return values.ContainsKey(key); }
        public void Add(string key, object value) { lock (values) values.Add(key, value); }
        public bool Remove(string key) { lock (values) return values.Remove(key); }
        public void Clear() { lock (values) values.Clear(); }

        public bool TryGetValue<T>(string key, out T value)
        {
            object v;
            lock (values)
                if (values.TryGetValue(key, out v) && v is T)
                {
                    value = (T)v;
                    return true;
                }
            value = default(T);
            return false;
        }

        public void Save()
        {
            // Values go through Json.NET with their type names instead of the data-contract
            // serializer the phone uses, so which members survive Save follows Json.NET's rules.
            var stored = new Dictionary<string, string[]>();
            lock (values)
                foreach (var kv in values)
                    stored[kv.Key] = kv.Value == null ? null : new[] { kv.Value.GetType().AssemblyQualifiedName, JsonConvert.SerializeObject(kv.Value) };
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var w = new StreamWriter(store.OpenFile(FileName, FileMode.Create, FileAccess.Write)))
                w.Write(JsonConvert.SerializeObject(stored));
        }

        private static IsolatedStorageSettings Load()
        {
            var s = new IsolatedStorageSettings();
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(FileName)) return s;
                using (var r = new StreamReader(store.OpenFile(FileName, FileMode.Open, FileAccess.Read)))
                {
                    var stored = JsonConvert.DeserializeObject<Dictionary<string, string[]>>(r.ReadToEnd()) ?? new Dictionary<string, string[]>();
                    foreach (var kv in stored)
                    {
                        Type t = kv.Value == null ? null : Type.GetType(kv.Value[0]);
                        if (kv.Value == null || t != null) s.values[kv.Key] = kv.Value == null ? null : JsonConvert.DeserializeObject(kv.Value[1], t);
                    }
                }
            }
            return s;
        }
    }
}

namespace System.ComponentModel
{
    public static class DesignerProperties
    {
        /// <summary>
        /// Fixed at false here, as is GetIsInDesignMode; under a design tool the real ones give
        /// true.
        /// </summary>
        public static bool IsInDesignTool { get { return false; } }

        public static bool GetIsInDesignMode(System.Windows.DependencyObject element)
        {
            return false;
        }
    }
}

namespace System.Net
{
    public static class HttpUtility
    {
        public static string UrlEncode(string url) { return WebUtility.UrlEncode(url); }
        public static string UrlDecode(string url) { return WebUtility.UrlDecode(url); }
        public static string HtmlEncode(string html) { return WebUtility.HtmlEncode(html); }
        public static string HtmlDecode(string html) { return WebUtility.HtmlDecode(html); }
    }
}
