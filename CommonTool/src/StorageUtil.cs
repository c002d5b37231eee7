/*
 * Wraps two isolated-storage mechanisms: key-value pairs in the app's IsolatedStorageSettings, and
 * whole UTF-8 text files in the app's isolated file store. Every method swallows exceptions and
 * falls back to null, false, an empty string or doing nothing. CommonUtil keeps its recommendation
 * data in a file through GetValueFromFile and UpdateStorageFile.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Resources;
using System.IO.IsolatedStorage;

namespace CommonTool
{
    /// <summary>
    /// 本地存储助手
    /// </summary>
    public class StorageUtil
    {
        /// <summary>
        /// Fetched when the class is first used; Init fetches it again only if it is null.
        /// </summary>
        static IsolatedStorageSettings storageSettings = IsolatedStorageSettings.ApplicationSettings;
        /// <summary>
        /// 存储键值对
        /// </summary>
        /// <param name="value"></param>
        /// <param name="key"></param>
        public static void AddOrUpdateStoragInfo(object value, string key)
        {
            try
            {
                // Overwrites the value of an existing key, or adds the key when it is absent.
                if (storageSettings.Contains(key))
                {
                    storageSettings[key] = value;
                }
                else
                {
                    storageSettings.Add(key, value);
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// 获取本地储存
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static object GetStoragInfo(string key)
        {
            try
            {
                if (storageSettings.Contains(key))
                {
                    // Returns null both for a missing key and on failure, so a stored null cannot
                    // be told apart from an absent key.
                    return storageSettings[key];
                }
                return null;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// 判断是否有对应的值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static bool IsContainsProperty(string key)
        {
            try
            {
                // Only this method runs Init before reading; the other settings methods use the
                // field as it is.
                Init();
                return storageSettings.Contains(key);
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 初始化系统储存参数
        /// </summary>
        /// <returns></returns>
        private static bool Init()
        {
            try
            {
                if (null == storageSettings)
                {
                    storageSettings = IsolatedStorageSettings.ApplicationSettings;
                }
            }
            catch (Exception e)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 根据文件路径获取文件中内容，本来存储
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetValueFromFile(string path)
        {
            try
            {
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // OpenOrCreate means reading a path that does not exist creates an empty file
                    // and returns an empty string.
                    using (var stream = store.OpenFile(path, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                    {
                        byte[] data = new byte[stream.Length];
                        // The whole file is read with one Read call into a buffer sized to the
                        // stream length, then decoded as UTF-8.
                        stream.Read(data, 0, data.Length);
                        return Encoding.UTF8.GetString(data, 0, data.Length);
                    }
                }
            }
            catch (Exception e)
            {
            }

            return string.Empty;
        }

        /// <summary>
        /// 更新本地存储文件
        /// </summary>
        /// <param name="path"></param>
        /// <param name="value"></param>
        public static void UpdateStorageFile(string path, string value)
        {
            try
            {
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // FileMode.Create truncates an existing file, so the new text fully replaces
                    // the old content.
                    using (var stream = store.OpenFile(path, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite))
                    {
                        byte[] data = Encoding.UTF8.GetBytes(value);
                        stream.Write(data, 0, data.Length);
                    }
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// 根据文件路径删除文件
        /// </summary>
        /// <returns></returns>
        public static bool DeleteFlieByPath(string path)
        {
            try
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // Returns true whether or not the file existed; false comes only from an
                    // exception.
                    if (store.FileExists(path))
                    {
                        store.DeleteFile(path);
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                return false;
            }

            return true;
        }
    }
}
