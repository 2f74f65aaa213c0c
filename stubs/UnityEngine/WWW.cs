// Part of the stand-in for the Unity engine: downloads by real HTTP (System.Net) in the background,
// the asset bundles they carry, and the download cache.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        volatile bool done;
        byte[] data;
        string failure;
        long received, expected;
        AssetBundle bundle;

        public WWW(string url) : this(url, (string)null) { }

        WWW(string url, string cacheFile)
        {
            this.url = url;
            if (cacheFile != null && File.Exists(cacheFile)) { data = File.ReadAllBytes(cacheFile); done = true; return; }
            ThreadPool.QueueUserWorkItem(_ => Download(cacheFile));
        }

        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash) { return new WWW(url, Caching.FileFor(url, hash)); }
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url, Caching.FileFor(url, new Hash128(0, 0, 0, (uint)version))); }

        void Download(string cacheFile)
        {
            try
            {
                var request = WebRequest.Create(url);
                using (var response = request.GetResponse())
                {
                    Take(response);
                    if (cacheFile != null) { Directory.CreateDirectory(Path.GetDirectoryName(cacheFile)); File.WriteAllBytes(cacheFile, data); }
                }
            }
            catch (WebException e) when (e.Response is HttpWebResponse http)
            {
                using (http) Take(http);
                failure = (int)http.StatusCode + " " + http.StatusDescription;
            }
            catch (Exception e) { failure = e.Message; }
            done = true;
        }

        void Take(WebResponse response)
        {
            expected = response.ContentLength;
            using (var stream = response.GetResponseStream())
            using (var memory = new MemoryStream())
            {
                var buffer = new byte[16384];
                int n;
                while ((n = stream.Read(buffer, 0, buffer.Length)) > 0) { memory.Write(buffer, 0, n); received += n; }
                data = memory.ToArray();
            }
        }

        public string url { get; }
        public bool isDone { get { return done; } }
        public override bool keepWaiting { get { return !done; } }
        public float progress { get { return done ? 1f : expected > 0 ? Math.Min(0.99f, (float)received / expected) : 0f; } }
        public string error { get { return done ? failure : null; } }
        public byte[] bytes { get { return done ? data ?? new byte[0] : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }
        public AssetBundle assetBundle
        {
            get { return done && failure == null && data != null ? bundle ?? (bundle = new AssetBundle(url, data)) : null; }
        }
        /// <summary>
        /// Does nothing in this stub, unlike Unity, whose Dispose stops a download still under way
        /// and frees its data; here the background download keeps running and still writes its
        /// cache file.
        /// </summary>
        public void Dispose() { }
    }

    public sealed class AssetBundle : Object
    {
        readonly byte[] content;

        internal AssetBundle(string url, byte[] content) { name = Path.GetFileName(url.Split('?')[0]); this.content = content; }

        // The bundle's assets are placeholders named by their path's last part, as Resources makes them.
        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }
        public Object LoadAsset(string name, Type type) { return destroyed ? null : Resources.Asset(Path.GetFileNameWithoutExtension(name), type); }
        /// <summary>
        /// The argument is ignored: assets already loaded from the bundle stay alive, unlike Unity,
        /// where true destroys them as well.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
    }

    public static class Caching
    {
        static string Folder { get { return Path.Combine(StandIn.DataPath, "Caching"); } }

        internal static string FileFor(string url, Hash128 hash)
        {
            using (var sha = SHA1.Create())
            {
                var key = sha.ComputeHash(Encoding.UTF8.GetBytes(url.Split('?')[0]));
                return Path.Combine(Folder, string.Concat(key.Select(b => b.ToString("x2"))), hash.ToString());
            }
        }

        public static bool ready { get { return true; } }
        /// <summary>
        /// Only stored here: nothing in this stub deletes cached files by age, unlike Unity, which
        /// removes cached versions left unused for this many seconds.
        /// </summary>
        public static int expirationDelay { get; set; } = 150 * 24 * 60 * 60;
        /// <summary>
        /// Only stored as well: the cache never checks its size against this limit, unlike Unity,
        /// which evicts older entries to stay under it.
        /// </summary>
        public static long maximumAvailableDiskSpace { get; set; } = long.MaxValue;
        public static bool IsVersionCached(string url, Hash128 hash) { return File.Exists(FileFor(url, hash)); }
        public static bool MarkAsUsed(string url, Hash128 hash)
        {
            var file = FileFor(url, hash);
            if (!File.Exists(file)) return false;
            File.SetLastWriteTimeUtc(file, DateTime.UtcNow);
            return true;
        }
        public static bool CleanCache()
        {
            if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
            return true;
        }
    }

    public struct Hash128 : IEquatable<Hash128>
    {
        readonly uint u0, u1, u2, u3;

        public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3) { u0 = u32_0; u1 = u32_1; u2 = u32_2; u3 = u32_3; }

        public bool isValid { get { return (u0 | u1 | u2 | u3) != 0; } }

        public static Hash128 Parse(string hashString)
        {
            var hex = (hashString ?? "").PadRight(32, '0');
            var u = new uint[4];
            for (var i = 0; i < 4; i++)
                for (var j = 0; j < 4; j++)
                {
                    var at = i * 8 + j * 2;
                    byte b;
                    byte.TryParse(hex.Substring(at, 2), System.Globalization.NumberStyles.HexNumber, null, out b);
                    u[i] |= (uint)b << (j * 8);
                }
            return new Hash128(u[0], u[1], u[2], u[3]);
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            foreach (var v in new[] { u0, u1, u2, u3 })
                for (var j = 0; j < 4; j++) sb.Append(((v >> (j * 8)) & 0xFF).ToString("x2"));
            return sb.ToString();
        }

        public bool Equals(Hash128 other) { return u0 == other.u0 && u1 == other.u1 && u2 == other.u2 && u3 == other.u3; }
        public override bool Equals(object obj) { return obj is Hash128 h && Equals(h); }
        public override int GetHashCode() { return (int)(u0 ^ u1 ^ u2 ^ u3); }
        public static bool operator ==(Hash128 a, Hash128 b) { return a.Equals(b); }
        public static bool operator !=(Hash128 a, Hash128 b) { return !a.Equals(b); }
    }
}
