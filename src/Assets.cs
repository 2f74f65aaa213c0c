/*
 * Tracks, in static counters, what the title screen still has to download and forwards asset
 * loading to the AssetLoader singleton. Init zeroes every counter and size except NeedRestart and
 * RestartCount, sets up the loader and tallies its bundles. CheckAndLoadCache then adds the
 * login's uncached files to the same totals, so it must run after Init, or Init's reset would wipe
 * them. The remaining methods hand their work to AssetLoader.Instance unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Melvator.Util;
using Melvator.Struct;
using Melvator.UI;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Static entry to the game's assets: loading goes through AssetLoader (Resources first, then the
/// downloaded asset bundles), and the counts and sizes (KB) of what the title screen downloads
/// before the game starts: asset bundles, cache files of the login (url) and the master data (qlt).
/// </summary>
public static class Assets
{
    public static int DownloadedCount { get; set; }
    public static int CachedByAssetCount { get; set; }
    public static int NonCachedByAssetCount { get; set; }
    public static int NonCachedByUrlCount { get; set; }
    public static int NonCachedByQltCount { get; set; }

    /// <summary>
    /// Only the three still-to-download kinds are summed; cached and downloaded counts are left
    /// out. With 3 uncached bundles, 2 uncached login files and no master data, this gives 5.
    /// </summary>
    public static int NeedDownloadCount
    {
        get { return NonCachedByAssetCount + NonCachedByUrlCount + NonCachedByQltCount; }
    }

    public static float TotalSizeNeedDownload { get; set; }
    public static float DownloadedSizeAsset { get; set; }
    public static float DownloadedSizeUrl { get; set; }
    public static float DownloadedSizeQlt { get; set; }

    public static MasterDataZipInfo MasterDataInfo { get; set; }

    public static bool NeedRestart { get; set; }
    public static int RestartCount { get; set; }

    public static void Init(string assetsUrl, string assetsInfoJson, Title monoTitle)
    {
        DownloadedCount = 0;
        CachedByAssetCount = 0;
        NonCachedByAssetCount = 0;
        NonCachedByUrlCount = 0;
        NonCachedByQltCount = 0;
        TotalSizeNeedDownload = 0f;
        DownloadedSizeAsset = 0f;
        DownloadedSizeUrl = 0f;
        DownloadedSizeQlt = 0f;
        MasterDataInfo = null;

        AssetLoader.Instance.Init(assetsUrl, assetsInfoJson, monoTitle);

        foreach (var pair in AssetLoader.Instance.AssetItems)
        {
            var item = pair.Value;
            // Bundles that are never downloaded or are fetched lazily count as neither cached nor
            // uncached and add nothing to the size.
            if (item.preventDownload || item.isLazyDownload)
            {
                continue;
            }

            if (item.isCached)
            {
                CachedByAssetCount++;
            }
            else
            {
                NonCachedByAssetCount++;
                // The total adds each bundle's size as AssetLoader reports it; CheckAndLoadCache
                // later adds the login files' sizes to this same sum.
                TotalSizeNeedDownload += item.size;
            }
        }
    }

    public static string GetPlatformNameForAssetBundles()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
                return "iOS";
            case RuntimePlatform.Android:
                return "Android";
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
                return "OSX";
            case RuntimePlatform.WindowsEditor:
            case RuntimePlatform.WindowsPlayer:
                return "Windows";
            default:
                // Any other platform gets null, so callers must handle a missing platform name.
                return null;
        }
    }

    /// <summary>
    /// Counts the login's cache files still to download, then loads the asset bundles kept in the cache.
    /// </summary>
    public static IEnumerator CheckAndLoadCache(List<FileCacheInfo> cacheFiles)
    {
        // A null list skips only the counting; the cached bundles are still loaded below.
        if (cacheFiles != null)
        {
            foreach (var file in cacheFiles)
            {
                if (!CacheHelper.IsCached(file.Url))
                {
                    NonCachedByUrlCount++;
                    TotalSizeNeedDownload += file.Size;
                }
            }
        }

        // Runs on the loader's own coroutine host, and the caller resumes only once every cached
        // bundle has loaded.
        yield return AssetLoader.Instance.StartCoroutine(AssetLoader.Instance.DownloadCached());
    }

    public static IEnumerator DownloadFont(string locale, Action<float> callback = null)
    {
        // Returns the loader's enumerator without starting it; nothing downloads until the caller
        // runs it as a coroutine.
        return AssetLoader.Instance.DownloadFont(locale, callback);
    }

    public static IEnumerator DownloadNonLazy(EventDelegate callback, EventDelegate restartCallback)
    {
        return AssetLoader.Instance.DownloadNonLazy(callback, restartCallback);
    }

    public static T Load<T>(string path) where T : Object
    {
        return AssetLoader.Instance.Load<T>(path);
    }

    public static void LoadAsync<T>(string path, Action<T> action) where T : Object
    {
        AssetLoader.Instance.LoadAsync(path, action);
    }

    public static void UnloadAll()
    {
        // Starts the unload and returns at once, so bundles may still be loaded when this call
        // returns.
        AssetLoader.Instance.StartCoroutine(AssetLoader.Instance.UnloadAll());
    }

    public static void UnloadUnusedResources()
    {
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }
}
