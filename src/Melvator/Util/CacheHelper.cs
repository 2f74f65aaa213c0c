using System;
using System.Collections;
using System.IO;
using Melvator.Struct;
using UnityEngine;

namespace Melvator.Util
{
    /// <summary>
    /// Files kept on the device: images by their url (or by the name a cache file was given at
    /// login), and the url and hash of each locale's font bundle. A file unused for
    /// ExpireDays is removed by ClearExpired.
    /// </summary>
    public static class CacheHelper
    {
        const int ExpireDays = 14;
        const string FontInfoKey = "FontInfo_{0}";

        static string Folder
        {
            get
            {
                string folder = Path.Combine(Application.persistentDataPath, "Cache");
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                return folder;
            }
        }

        static string FilePath(string key)
        {
            return Path.Combine(Folder, ResourceHelper.GetMd5Hash(key));
        }

        public static bool IsCached(string key)
        {
            return !string.IsNullOrEmpty(key) && File.Exists(FilePath(key));
        }

        public static void WriteTexture2D(string key, Texture2D texture)
        {
            if (string.IsNullOrEmpty(key) || texture == null)
            {
                return;
            }
            File.WriteAllBytes(FilePath(key), texture.EncodeToPNG());
        }

        static Texture2D ReadTexture2D(string key)
        {
            string path = FilePath(key);
            File.SetLastWriteTimeUtc(path, DateTime.UtcNow);
            Texture2D texture = new Texture2D(2, 2);
            texture.LoadImage(File.ReadAllBytes(path));
            return texture;
        }

        /// <summary>
        /// The texture from the cache, else downloaded from key (a url) and kept. Calls back with
        /// null when it is neither cached nor downloadable.
        /// </summary>
        public static IEnumerator LoadTexture(string key, Action<Texture2D> callback)
        {
            if (string.IsNullOrEmpty(key))
            {
                callback(null);
                yield break;
            }
            if (IsCached(key))
            {
                callback(ReadTexture2D(key));
                yield break;
            }
            if (!key.StartsWith("http"))
            {
                callback(null);
                yield break;
            }

            WWW www = new WWW(key);
            yield return www;
            if (www.error != null || www.bytes == null)
            {
                Debug.LogErrorFormat("CacheHelper.LoadTexture error: {0} url: {1}", www.error, key);
                callback(null);
            }
            else
            {
                File.WriteAllBytes(FilePath(key), www.bytes);
                callback(www.texture);
            }
            www.Dispose();
        }

        /// <summary>
        /// Downloads a cache file of the login unless it is kept already, and keeps it under both
        /// its url and its name. onDownloaded gets the size of a file that was downloaded; after
        /// three failures onFailed asks for a restart.
        /// </summary>
        public static IEnumerator LoadTextureAtStart(MonoBehaviour behaviour, FileCacheInfo file, Action<int> onDownloaded, Action<bool> onFailed)
        {
            if (IsCached(file.Url))
            {
                if (!IsCached(file.Name))
                {
                    File.Copy(FilePath(file.Url), FilePath(file.Name), true);
                }
                yield break;
            }

            while (true)
            {
                if (StaticObjects.Instance.CacheHelperRetryCount >= 3)
                {
                    onFailed(true);
                    yield break;
                }

                WWW www = new WWW(file.Url);
                yield return www;
                bool failed = www.error != null || www.bytes == null;
                if (failed)
                {
                    Debug.LogErrorFormat("CacheHelper.LoadTextureAtStart error: {0} url: {1}", www.error, file.Url);
                    StaticObjects.Instance.CacheHelperRetryCount++;
                }
                else
                {
                    File.WriteAllBytes(FilePath(file.Url), www.bytes);
                    File.WriteAllBytes(FilePath(file.Name), www.bytes);
                    onDownloaded(file.Size);
                }
                www.Dispose();
                if (!failed)
                {
                    yield break;
                }
            }
        }

        public static void ClearExpired()
        {
            DateTime limit = DateTime.UtcNow.AddDays(-ExpireDays);
            foreach (string path in Directory.GetFiles(Folder))
            {
                if (File.GetLastWriteTimeUtc(path) < limit)
                {
                    File.Delete(path);
                }
            }
        }

        public static bool LoadFontInfo(string locale, out string url, out string hash)
        {
            url = null;
            hash = null;
            string value = PlayerPrefs.GetString(string.Format(FontInfoKey, locale), string.Empty);
            int split = value.LastIndexOf('|');
            if (split < 0)
            {
                return false;
            }
            url = value.Substring(0, split);
            hash = value.Substring(split + 1);
            return true;
        }

        public static void SaveFontInfo(string locale, string url, Hash128 hash)
        {
            PlayerPrefs.SetString(string.Format(FontInfoKey, locale), string.Format("{0}|{1}", url, hash));
            PlayerPrefs.Save();
        }
    }
}
