/*
 * Thin wrapper over the application's IsolatedStorageSettings dictionary, keyed by string.
 */
using System;
using System.Linq;
using System.IO.IsolatedStorage;

namespace NetworkShortcut
{
    public class StorageUtil
    {
        static IsolatedStorageSettings storageSettings = IsolatedStorageSettings.ApplicationSettings;

        /// <summary>
        /// Overwrites the value of an existing key and adds a missing one, so callers need not
        /// check first.
        /// </summary>
        public static void AddOrUpdateStoragInfo(object value, string key)
        {
            if (storageSettings.Contains(key))
            {
                storageSettings[key] = value;
            }
            else
            {
                storageSettings.Add(key, value);
            }
        }

        /// <summary>
        /// A missing key gives null, which Home.InitSettings treats as a first run.
        /// </summary>
        public static object GetStoragInfo(string key)
        {
            if (storageSettings.Contains(key))
            {
                return storageSettings[key];
            }
            return null;
        }

        public static bool IsContainsProperty(string key)
        {
            return storageSettings.Contains(key);
        }
    }
}
