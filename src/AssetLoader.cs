/*
 * Keeps a catalogue of Unity asset bundles built from a JSON description, downloads the bundles
 * through Unity's WWW cache, and serves assets from them or from Resources. Init fills the ordered
 * AssetItems list and starts a progress coroutine. DownloadCached and DownloadNonLazy then fetch
 * bundles through the shared Downloading coroutine, which keeps concurrentDownloadCount, the retry
 * state and the global download counters in step. Load and LoadAsync map a path to the bundle
 * whose asset list contains it, and LoadAsync fetches that bundle first when needed. A background
 * loop ages each loaded bundle's lifeTime and unloads idle ones, while a separate path downloads
 * and caches per-locale font bundles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Melvator;
using Melvator.Log;
using Melvator.Types;
using Melvator.UI;
using Melvator.Util;
using LanneRo.Convert;
using UnityEngine;
using Object = UnityEngine.Object;

public class AssetLoader : MonoBehaviour
{
    // static manager
    private static AssetLoader _instance;
    /// <summary>
    /// Creates a GameObject with this component on first access. Unity runs Awake inside
    /// AddComponent on an active object, so AssetItems and AssetFonts exist before the getter
    /// returns.
    /// </summary>
    public static AssetLoader Instance
    {
        get
        {
            if (null == _instance)
            {
                var obj = new GameObject("AssetLoader");
                _instance = obj.AddComponent<AssetLoader>();
            }
            return _instance;
        }
    }

    public const bool SimulateAssetBundlesInEditor = false;

    /// <summary>
    /// Only DownloadNonLazy waits on this limit. DownloadCached, LoadAsync and the retries raise
    /// concurrentDownloadCount without checking it.
    /// </summary>
    private const int MAX_CONCURRENT_DOWNLOAD_COUNT = 5;

    /// <summary>
    /// Set by Init to "&lt;assetsUrl&gt;/&lt;platform name&gt;"; every bundle URL is built on top
    /// of it.
    /// </summary>
    private string AssetBaseUrl = string.Empty;

    public Dictionary<string, AssetBundle> AssetFonts { get; set; }

    /// <summary>
    /// Kept as a list of pairs rather than a dictionary, so that the sort in LoadAssetString fixes
    /// the order in which bundles are downloaded and searched.
    /// </summary>
    public List<KeyValuePair<string, AssetItem>> AssetItems { get; set; }

    /// <summary>
    /// Stored by DownloadNonLazy. ShowProgress fires it every 0.1 s and Downloading fires it after
    /// each success; it is cleared once the batch is done.
    /// </summary>
    private EventDelegate callback;
    /// <summary>
    /// Fired by Downloading when an item fails its third attempt.
    /// </summary>
    private EventDelegate restartCallback;

    /// <summary>
    /// Once set, every later Downloading call exits at its first check, so one exhausted item stops
    /// all further bundle downloads.
    /// </summary>
    private bool isAssetDownloadFailed;
    private bool isAssetDownloadRetry;

    /// <summary>
    /// The first block comes from the JSON catalogue. lifeTime, bundle, loading, isCached, www and
    /// wwwDone are runtime state written by the download and unload code.
    /// </summary>
    public class AssetItem
    {
        public string assetBundleName;
        public string url;
        public Hash128? hash;
        public int size;
        public bool preventDownload;
        public bool doNotUnload;
        public bool isLazyDownload;
        public List<string> assetList;

        /// <summary>
        /// Counted in 8-second ticks by UnloadExpiredAssets. It is set to 30 after a download and
        /// raised by 10 on each FindAssetItem hit.
        /// </summary>
        public float lifeTime;
        public AssetBundle bundle;
        public bool loading;
        public bool isCached;
        public WWW www;
        public bool wwwDone;
    }

    /// <summary>
    /// Must run before any download or load. ShowProgress is started by its string name so that
    /// DownloadNonLazy can later stop it with StopCoroutine using the same name.
    /// </summary>
    public void Init(string assetsUrl, string assetsInfoJson, Title monoTitle)
    {
        this.monoTitle = monoTitle;

        AssetBaseUrl = string.Format("{0}/{1}", assetsUrl, Assets.GetPlatformNameForAssetBundles());
        if (AssetItems == null)
        {
            AssetItems = new List<KeyValuePair<string, AssetItem>>();
        }

        LoadAssetString(assetsInfoJson);

        StartCoroutine(CoroutineShowProgress);
    }

    /// <summary>
    /// Linear scan that returns the first entry whose key matches exactly (case-sensitive); item
    /// stays null when nothing matches.
    /// </summary>
    private bool IsContainedKey(string assetName, out AssetItem item)
    {
        item = null;
        foreach (var target in AssetItems)
        {
            if (target.Key.Equals(assetName))
            {
                item = target.Value;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Sets the cache policy, then appends one AssetItem per catalogue entry. Entries with no
    /// Config, and names already in the list, are skipped, so calling Init again only adds new
    /// bundles.
    /// </summary>
    private void LoadAssetString(string assetsInfoJson)
    {
        if (Melvator.Version.DeployTarget.Equals(DeployTarget.PRODUCTION) || Melvator.Version.DeployTarget.Equals(DeployTarget.PRODUCTION_GLOBAL))
        {
            // Caching.expirationDelay is in seconds, so the products below are seconds.
            Caching.expirationDelay = 3 * 7 * 24 * 60 * 60; // = 21days
        }
        else
        {
            Caching.expirationDelay = 5 * 24 * 60 * 60; // = 5days
        }

        // Takes the larger of the configured limit and the default, so the option can raise the
        // cache size but never lower it below the default.
        Caching.maximumAvailableDiskSpace = Math.Max(SystemOption.UnityMaximumAvailableDiskSpace, Define.DefaultCachingMaximumSpace);

        var assetInfo = JsonConverter.ToObject<Dictionary<string, AssetInfo>>(assetsInfoJson);
        foreach (var item in assetInfo)
        {
            var assetName = item.Key;
            var assetInfoItem = item.Value;

            // ignore empty bundle
            if (assetInfoItem.Config == null)
            {
                continue;
            }

            AssetItem itemFound;
            if (IsContainedKey(assetName, out itemFound))
            {
                continue;
            }

            var url = string.Format("{0}/{1}.unity3d", AssetBaseUrl, assetName);
            Hash128? hash = null;
            // With no hash, isCached stays false and Downloading uses a plain WWW instead of the
            // cache.
            if (!string.IsNullOrEmpty(assetInfoItem.Hash))
            {
                hash = Hash128.Parse(assetInfoItem.Hash);
            }

            var isCached = false;
            if (hash.HasValue)
            {
                isCached = Caching.IsVersionCached(url, hash.Value);
            }

            var assetItem = new AssetItem
            {
                preventDownload = assetInfoItem.Config.PreventDownload,
                doNotUnload = assetInfoItem.Config.DoNotUnload,
                isLazyDownload = false,
                assetBundleName = assetName,
                url = url,
                hash = hash,
                size = assetInfoItem.Size,
                assetList = assetInfoItem.List,
                bundle = null,
                loading = false,
                isCached = isCached,
                www = null,
                wwwDone = false
            };

            AssetItems.Add(new KeyValuePair<string, AssetItem>(assetName, assetItem));
        }

        // sort keys firstly
        AssetItems.Sort((x, y) =>
        {
            if (x.Key == y.Key)
            {
                return 0;
            }

            if (x.Key.Equals("common"))
            {
                return -1;
            }

            if (y.Key.Equals("common"))
            {
                return 1;
            }

            if (x.Value.isLazyDownload && !y.Value.isLazyDownload)
            {
                return 1;
            }

            if (!x.Value.isLazyDownload && y.Value.isLazyDownload)
            {
                return -1;
            }

            if (x.Value.doNotUnload == y.Value.doNotUnload)
            {
                return 0;
            }

            if (x.Value.doNotUnload)
            {
                return -1;
            }

            return 1;
        });
    }
    /// <summary>
    /// Loads already-cached bundles one at a time. The counter is raised first because Downloading
    /// lowers it once on every exit. Passing isCached true keeps DownloadedCount unchanged, and
    /// lazy unloading releases each bundle right after it loads unless it is doNotUnload.
    /// </summary>
    public IEnumerator DownloadCached()
    {
        foreach (var pair in AssetItems)
        {
            var assetItem = pair.Value;
            if (assetItem == null || null != assetItem.bundle || !assetItem.isCached ||
                assetItem.preventDownload)
            {
                continue;
            }

            concurrentDownloadCount++;
            yield return StartCoroutine(Downloading(assetItem, true, 0, true));
        }
        
        yield break;
    }

    /// <summary>
    /// Starts a download for every bundle that is not cached, not loaded, not lazy and not
    /// prevented, at most five at a time. It then polls until the global downloaded count reaches
    /// the needed count, stops the progress loop and fires the callback.
    /// </summary>
    public IEnumerator DownloadNonLazy(EventDelegate callback, EventDelegate restartCallback)
    {
        this.callback = callback;
        this.restartCallback = restartCallback;

        concurrentDownloadCount = 0;
        
        foreach (var pair in AssetItems)
        {
            var assetItem = pair.Value;
            if (assetItem == null
                || null != assetItem.bundle
                || assetItem.isLazyDownload
                || assetItem.isCached
                || assetItem.preventDownload)
            {
                continue;
            }

            // Polls every 0.2 s until a running download decrements the counter.
            while (concurrentDownloadCount >= MAX_CONCURRENT_DOWNLOAD_COUNT)
            {
                yield return new WaitForSeconds(0.2f);
            }

            concurrentDownloadCount++;
            StartCoroutine(Downloading(assetItem, true, 0));
        }

        while (Assets.DownloadedCount < Assets.NeedDownloadCount)
        {
            yield return new WaitForSeconds(0.2f);
        }

        // The string name matches the one used in Init, which is required for stopping a coroutine
        // by name.
        StopCoroutine(CoroutineShowProgress);

        if (this.callback != null)
        {
            this.callback.Execute();
        }

        this.callback = null;
        this.restartCallback = null;
    }

    /// <summary>
    /// Unloads one entry per frame to spread the cost. The non-forced Unload leaves doNotUnload
    /// bundles loaded.
    /// </summary>
    public IEnumerator UnloadAll()
    {
        var assetList = this.AssetItems;
        foreach (var asset in assetList)
        {
            Unload(asset.Key);
            yield return null;
        }
    }

    /// <summary>
    /// With isForced true, doNotUnload bundles are released as well. Font bundles use
    /// Unload(false), so fonts already loaded from them stay in memory.
    /// </summary>
    public void UnloadAllSync(bool isForced)
    {
        var assetList = this.AssetItems;
        foreach (var asset in assetList)
        {
            Unload(asset.Key, isForced);
        }

        // unload fonts
        foreach (var font in AssetFonts)
        {
            if (font.Value != null)
            {
                font.Value.Unload(false);
            }
        }

        // Loops over a copy of the keys so that values can be written during the loop. Entries are
        // set to null rather than removed, and LoadFont treats null as "not loaded".
        foreach (var font in AssetFonts.Keys.ToList())
        {
            AssetFonts[font] = null;
        }
    }
    /// <summary>
    /// Releases the first matching entry even when it is doNotUnload, and resets its lifetime.
    /// </summary>
    public void UnloadByName(string assetName)
    {
        for (int i = 0, imax = AssetItems.Count; i < imax; ++i)
        {
            var assetItem = AssetItems[i];
            if (assetItem.Key.Equals(assetName))
            {
                var asset = assetItem.Value;
                if (asset.bundle != null)
                {
                    asset.bundle.Unload(false);
                }
                asset.bundle = null;
                asset.lifeTime = 0f;
                break;
            }
        }
    }

    /// <summary>
    /// Returns null, without downloading anything, when the owning bundle is not loaded. For
    /// example, "ui/icon.png" first tries Resources "Assets/ui/icon". It then looks up "icon.png"
    /// in the asset lists and loads "assets/assetbundles/&lt;bundle&gt;/icon.png" in lower case.
    /// </summary>
    public T Load<T>(string path, bool searchResources = true) where T : Object
    {
        // 1. search resources
        if (searchResources)
        {
            var idx = path.LastIndexOf('.');
            // A path with no '.' skips the Resources step entirely.
            var pathForResource = idx > -1 ? path.Substring(0, idx) : string.Empty;
            if (!string.IsNullOrEmpty(pathForResource))
            {
                var resource = Resources.Load<T>(string.Format("Assets/{0}", pathForResource));
                if (resource != null)
                {
                    return resource;
                }
            }
        }

        // 2. search asset list
        var idx2 = path.IndexOf('/');
        // Only the first segment is dropped: "a/b/c.png" becomes "b/c.png".
        var pathForAsset = idx2 > -1 ? path.Substring(idx2 + 1) : path;
        if (string.IsNullOrEmpty(pathForAsset))
        {
            return null;
        }

        var assetItem = FindAssetItem(pathForAsset);
        if (assetItem == null)
        {
            return null;
        }
        if (assetItem.bundle == null)
        {
            return null;
        }

        var assetPath = string.Format("assets/assetbundles/{0}/{1}", assetItem.assetBundleName, pathForAsset).ToLower();
        T asset = assetItem.bundle.LoadAsset(assetPath, typeof(T)) as T;
        return asset;
    }

    /// <summary>
    /// Returns at once; action runs later from the coroutine, possibly with null.
    /// </summary>
    public void LoadAsync<T>(string path, Action<T> action) where T : Object
    {
        StartCoroutine(InternalLoadAsync(path, action));
    }

    private IEnumerator DelayedLoadFromEditor<T>(string path, Action<T> action) where T : Object
    {
        yield return null;
        LoadFromEditor(path, action);
    }

    /// <summary>
    /// Same lookup as Load, but when the owning bundle is not loaded it downloads it first, then
    /// calls Load to fetch the asset.
    /// </summary>
    private IEnumerator InternalLoadAsync<T>(string path, Action<T> action) where T : Object
    {
        int splitIdx = path.LastIndexOf('.');
        var pathForResource = splitIdx > -1 ? path.Substring(0, splitIdx) : string.Empty;

        if (!string.IsNullOrEmpty(pathForResource))
        {
            T resourceAsset = Resources.Load<T>(string.Format("Assets/{0}", pathForResource));

            if (resourceAsset != null)
            {
                action(resourceAsset);
                yield break;
            }
        }

        splitIdx = path.IndexOf('/');
        var pathForAsset = splitIdx > -1 ? path.Substring(splitIdx + 1) : path;

        if (string.IsNullOrEmpty(pathForAsset))
        {
            action(null);

            yield break;
        }

        var assetItem = FindAssetItem(pathForAsset);
        // UnityEditor, there is no packaging file
        if (assetItem == null)
        {
            action(null);

            yield break;
        }

        // 다른 곳에서도 이 에셋을 호출해서 다운로드 중일 때는 completed가 실행되지 않는 문제 수정
        if (assetItem.loading)
        {
            // A second caller polls every 0.1 s until the first caller's download clears the flag,
            // then loads from the same bundle.
            while (assetItem.loading)
            {
                yield return new WaitForSeconds(0.1f);
            }
        }
        else
        {
            assetItem.loading = true;
            concurrentDownloadCount++;
            // isLazyLoadEnabled is false, so the bundle stays loaded after the download for the
            // Load below.
            yield return StartCoroutine(Downloading(assetItem, false, 0));
                
            assetItem.loading = false;
        }


        // Resources were already tried above. The result is null if the download failed and left
        // bundle unset.
        var asset = Load<T>(path, false);
        if (action != null)
        {
            action(asset);
        }
    }
    /// <summary>
    /// Counts hashed requests that are still in flight; Downloading raises it when it starts such a
    /// request and lowers it when that request ends.
    /// </summary>
    public int LoadFromCacheOrDownloadCount = 0;
    /// <summary>
    /// Every Downloading call must be preceded by an increment, because each of its exit paths
    /// decrements once.
    /// </summary>
    private int concurrentDownloadCount = 0;

    private Title monoTitle = null;
    
    private void Awake()
    {
        callback = null;
        restartCallback = null;

        isAssetDownloadFailed = false;
        // Lets Downloading retry failed items; it is never turned off here.
        isAssetDownloadRetry = true;

        AssetItems = new List<KeyValuePair<string, AssetItem>>();
        AssetFonts = new Dictionary<string, AssetBundle>();
    }

    /// <summary>
    /// Must equal the ShowProgress method name, since the coroutine is started and stopped by this
    /// string.
    /// </summary>
    private const string CoroutineShowProgress = "ShowProgress";

    #region lifetime management

    /// <summary>
    /// Unity runs this as a coroutine, ticking the expiry check every 8 seconds for the life of the
    /// object.
    /// </summary>
    private IEnumerator Start()
    {
        while (true)
        {
            yield return new WaitForSeconds(8f);
            UnloadExpiredAssets();
        }
    }
    
    
    /// <summary>
    /// Each tick takes 1 from every loaded, unloadable bundle. A fresh lifeTime of 30 with no
    /// lookups is unloaded after 30 ticks, about 240 seconds.
    /// </summary>
    private void UnloadExpiredAssets()
    {
        for (int i = 0, imax = AssetItems.Count; i < imax; ++i)
        {
            var assetItem = AssetItems[i];
            if (assetItem.Value.doNotUnload)
            {
                continue;
            }

            if (null == assetItem.Value.bundle)
            {
                continue;
            }

            assetItem.Value.lifeTime -= 1;
            if (assetItem.Value.lifeTime <= 0f)
            {
                Debug.LogWarningFormat("UnloadExpiredAssets Unload {0}", assetItem.Key);
                Unload(assetItem.Key);
            }
        }
    }

    /// <summary>
    /// True only for lazy-load calls on bundles that are not doNotUnload.
    /// </summary>
    private static bool IsNeedToUnLoadAsset(AssetItem assetItem, bool isLazyLoadEnabled)
    {
        if (!isLazyLoadEnabled)
        {
            return false;
        }
        if (assetItem.doNotUnload)
        {
            return false;
        }

        return true;
    }

    #endregion lifetime management

    /// <summary>
    /// Every 0.1 s, adds size times progress over the non-cached items. For example, 1000 bytes at
    /// progress 0.5 adds 500, and an item with wwwDone and no request adds its full size. The sum
    /// is published to Assets.DownloadedSizeAsset and the callback fires.
    /// </summary>
    private IEnumerator ShowProgress()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.1f);

            var assetItemsRef = AssetItems;

            float downloadedSizeAsset = 0f;
            for (int i = 0, imax = assetItemsRef.Count; i < imax; ++i)
            {
                var it = assetItemsRef[i];
                var assetItem = it.Value;
                if (assetItem.isCached)
                {
                    continue;
                }

                float progress;
                if (null == assetItem.www)
                {
                    progress = assetItem.wwwDone ? 1f : 0f;
                }
                else
                {
                    progress = assetItem.www.progress;
                }

                downloadedSizeAsset += assetItem.size * progress;
            }

            Assets.DownloadedSizeAsset = downloadedSizeAsset;

            if (callback != null)
            {
                callback.Execute();
            }
        }
    }

    private IEnumerator Downloading(AssetItem assetItem, bool isLazyLoadEnabled, int retryCount)
    {
        return Downloading(assetItem, isLazyLoadEnabled, retryCount, false);
    }

    /// <summary>
    /// Fetches one bundle, with up to two retries. It exits immediately when the item is already
    /// loaded or a download has already failed permanently.
    /// </summary>
    private IEnumerator Downloading(AssetItem assetItem, bool isLazyLoadEnabled, int retryCount, bool isCached)
    {
        if (assetItem == null || null != assetItem.bundle || isAssetDownloadFailed)
        {
            concurrentDownloadCount--;
            yield break;
        }

        // wait for Caching.ready
        while (!Caching.ready)
        {
            yield return new WaitForSeconds(0.1f);
        }

        var loadFromCacheOrDownload = false;
        // Hashed items go through Unity's versioned cache; unhashed ones are fetched fresh each
        // time.
        if (assetItem.hash.HasValue)
        {
            loadFromCacheOrDownload = true;
            LoadFromCacheOrDownloadCount++;
            assetItem.www = WWW.LoadFromCacheOrDownload(assetItem.url, assetItem.hash.Value);
        }
        else
        {
            assetItem.www = new WWW(assetItem.url);
        }
        
        // Marks that a restart is needed when earlier assets were cached and this one still has to
        // be downloaded.
        if (Assets.CachedByAssetCount > 0 && !assetItem.isCached)
        {
            Assets.NeedRestart = true;
        }
        // Waits until the request is done.
        yield return assetItem.www;

        // 파일 다운로드 후 복사 중 실패 시 어셋번들 생성 문제
        if (assetItem.www.error != null || assetItem.www.assetBundle == null)
        {
            // Disk full is reported through the title object without retrying. The item is still
            // counted as downloaded so that the wait loop in DownloadNonLazy can finish.
            if (assetItem.www.error != null && assetItem.www.error.ToLower().Contains("disk full"))
            {
                Melvator.Log.Logger.Instance.LogErrorFormat("AssetLoader_Downloading", "{0}", assetItem.www.error);
                assetItem.www.Dispose();
                assetItem.www = null;

                concurrentDownloadCount--;

                if (loadFromCacheOrDownload)
                {
                    LoadFromCacheOrDownloadCount--;
                }

                if (!isCached)
                {
                    Assets.DownloadedCount++;
                }

                if (monoTitle != null)
                {
                    monoTitle.ShowMessage(ResultType.DiskFull);
                }

                yield break;
            }

            Debug.LogErrorFormat("www.error url:{0} h:{1} error:{2} bundle:{3}", assetItem.url, assetItem.hash, assetItem.www.error, null == assetItem.www.assetBundle);

            if (assetItem.bundle != null)
            {
                assetItem.bundle.Unload(true);
                assetItem.bundle = null;
            }

            if (assetItem.www != null)
            {
                assetItem.www.Dispose();
            }

            assetItem.www = null;
            assetItem.wwwDone = false;

            concurrentDownloadCount--;

            if (loadFromCacheOrDownload)
            {
                LoadFromCacheOrDownloadCount--;
            }

            // Attempts run with retryCount 0, 1 and 2. The third failure sets the permanent
            // failure flag and fires restartCallback. Failed items never add to DownloadedCount.
            if (isAssetDownloadRetry && !isAssetDownloadFailed)
            {
                if (retryCount >= 2)
                {
                    isAssetDownloadFailed = true;

                    if (restartCallback != null)
                    {
                        restartCallback.Execute();
                    }
                }
                else
                {
                    // Re-increments because the nested call will decrement again on its own exit.
                    concurrentDownloadCount++;
                    yield return StartCoroutine(Downloading(assetItem, isLazyLoadEnabled, retryCount + 1, isCached));
                }
            }

            yield break;
        }

        // 간헐적 캐시 깨짐 현상 해결을 위함
        // http://docs.unity3d.com/2017.4/Documentation/ScriptReference/Caching.MarkAsUsed.html
        if (assetItem.hash.HasValue)
        {
            Caching.MarkAsUsed(assetItem.url, assetItem.hash.Value);
        }

        // Starts the idle countdown: 30 ticks of 8 s each.
        assetItem.lifeTime = 30f;
        assetItem.bundle = assetItem.www.assetBundle;
        
        // unload
        if (null != assetItem.www.assetBundle && IsNeedToUnLoadAsset(assetItem, isLazyLoadEnabled))
        {
            // For lazy-load calls the bundle is released right away, so the download only fills
            // the disk cache. Unload(false) keeps objects that were already loaded.
            assetItem.www.assetBundle.Unload(false);
            assetItem.bundle = null;
            assetItem.lifeTime = 0f;
        }

        if (assetItem.www != null)
        {
            assetItem.www.Dispose();
        }

        assetItem.www = null;
        assetItem.wwwDone = true;

        concurrentDownloadCount--;

        if (loadFromCacheOrDownload)
        {
            LoadFromCacheOrDownloadCount--;
        }

        // count
        if (!isCached)
        {
            // Cached items are excluded so that they do not count toward the required download
            // total.
            Assets.DownloadedCount++;
        }

        if (callback != null)
        {
            callback.Execute();
        }
    }

    #region Unload

    private void Unload(string assetName)
    {
        Unload(assetName, false);
    }

    /// <summary>
    /// Does nothing for unknown or unloaded names. Without isForced, doNotUnload bundles are kept.
    /// </summary>
    private void Unload(string assetName, bool isForced)
    {
        AssetItem item = null;
        if (!IsContainedKey(assetName, out item) || item == null || item.bundle == null)
        {
            return;
        }

        if (!isForced && item.doNotUnload)
        {
            return;
        }

        item.bundle.Unload(false);
        item.bundle = null;
        item.lifeTime = 0f;
    }
    #endregion Unload

    #region AssetItem

    /// <summary>
    /// Lowercases the path and returns the first item, in sorted order, whose asset list contains
    /// it. The match is case-sensitive, so list entries must be lower case. Prevented bundles are
    /// skipped unless the option enables them. Each hit adds 10 ticks, about 80 seconds, to the
    /// bundle's lifetime.
    /// </summary>
    private AssetItem FindAssetItem(string path)
    {
        var pathLower = path.ToLower();
        foreach (var target in AssetItems)
        {
            var assetItem = target.Value;

            if (assetItem.preventDownload 
                && !SystemOption.EnablePreventedAsset)
            {
                continue;
            }

            if (assetItem.assetList.Contains(pathLower))
            {
                assetItem.lifeTime += 10f;
                return assetItem;
            }
        }

        return null;
    }
    
    private void CacheAssetPath()
    {
        Debug.LogErrorFormat("{0} call is unexpected even if it's not in Editor", "CacheAssetPath");
    }

    private T LoadFromEditor<T>(string path, Action<T> action) where T : Object
    {
        Debug.LogErrorFormat("{0} call is unexpected even if it's not in Editor", "CacheAssetPath");
        return null;
    }

    #endregion AssetItem

    /// <summary>
    /// When no bundle is held for the locale, it downloads one from the saved URL and hash. It then
    /// loads "assets/assetbundles/lang_&lt;locale&gt;/&lt;locale&gt;.ttf" in lower case and falls
    /// back to ".otf". If the bundle is still missing after the download, it returns without
    /// calling the callback.
    /// </summary>
    public IEnumerator LoadFont(string locale, Action<Font> callback)
    {
        if (!AssetFonts.ContainsKey(locale) || AssetFonts[locale] == null)
        {
            string url;
            string hash;
            // take a download always from font info
            if (!CacheHelper.LoadFontInfo(locale, out url, out hash))
            {
                if (callback != null)
                {
                    callback(null);
                }

                yield break;
            }
            else
            {
                yield return DownloadFont(locale, url, Hash128.Parse(hash), 0, null);
            }
        }

        if (!AssetFonts.ContainsKey(locale) || AssetFonts[locale] == null)
        {
            yield break;
        }

        var bundle = AssetFonts[locale];
        var assetPath = string.Format("assets/assetbundles/lang_{0}/{0}.ttf", locale).ToLower();
        var font = bundle.LoadAsset(assetPath, typeof(Font)) as Font;
        if (font == null)
        {
            font = bundle.LoadAsset(assetPath.Replace("ttf", "otf"), typeof(Font)) as Font;
        }

        if (callback != null)
        {
            callback(font);
        }
    }

    /// <summary>
    /// Finds the catalogue entry "lang_&lt;locale&gt;". Find yields a pair with a null Value when
    /// none exists. The download is skipped, and progress 1 reported, when the font is loaded and
    /// its saved hash equals the catalogue hash. After a successful download, the URL and hash are
    /// saved.
    /// </summary>
    public IEnumerator DownloadFont(string locale, Action<float> callback)
    {
        var name = string.Format("lang_{0}", locale).ToLower();
        var assetItem = AssetItems.Find(x => x.Key == name).Value;

        if (assetItem == null)
        {
            yield break;
        }

        string url;
        string hash;
        // take a download always from font info
        if (AssetFonts.ContainsKey(locale) && AssetFonts[locale] != null
            && CacheHelper.LoadFontInfo(locale, out url, out hash) 
            && !string.IsNullOrEmpty(hash)
            && hash == assetItem.hash.ToString())
        {
            if (callback != null)
            {
                callback(1f);
            }

            yield break;
        }

        yield return StartCoroutine(DownloadFont(locale, assetItem.url, assetItem.hash, 0, callback));
        if (assetItem.hash.HasValue && AssetFonts.ContainsKey(locale) && AssetFonts[locale] != null)
        {
            CacheHelper.SaveFontInfo(locale, assetItem.url, assetItem.hash.Value);
        }
    }

    /// <summary>
    /// Reports progress every 0.1 s and makes up to three attempts in total. On success it stores
    /// the bundle in AssetFonts. It leaves the bundle download counters untouched.
    /// </summary>
    private IEnumerator DownloadFont(string locale, string url, Hash128? hash, int retryCount, Action<float> callback)
    {
        var www = hash.HasValue ? WWW.LoadFromCacheOrDownload(url, hash.Value) : new WWW(url);
        while (!www.isDone)
        {
            if (callback != null)
            {
                callback(www.progress);
            }

            yield return new WaitForSeconds(0.1f);
        }

        if (callback != null)
        {
            callback(1f);
        }

        // 파일 다운로드 후 복사 중 실패 시 어셋번들 생성 문제
        if (www.error != null || www.assetBundle == null)
        {
            // Disk full shows a message and stops without retrying.
            if (www.error != null && www.error.ToLower().Contains("disk full"))
            {
                Melvator.Log.Logger.Instance.LogErrorFormat("AssetLoader_DownloadingFont", www.error);
                www.Dispose();
                www = null;

                if (monoTitle != null)
                {
                    monoTitle.ShowMessage(ResultType.DiskFull);
                }

                yield break;
            }
            
            Debug.LogErrorFormat("www.error url:{0} h:{1} error:{2} bundle:{3}", url, hash, www.error, null == www.assetBundle);
            www.Dispose();
            www = null;
            if (retryCount < 2)
            {
                yield return StartCoroutine(DownloadFont(locale, url, hash, retryCount + 1, callback));
            }
            yield break;
        }
        // wait for Caching.ready
        while (!Caching.ready)
        {
            yield return new WaitForSeconds(0.1f);
        }

        if (hash.HasValue)
        {
            Caching.MarkAsUsed(url, hash.Value);
        }

        AssetFonts[locale] = www.assetBundle;
        www.Dispose();
        www = null;
    }
}
