/*
 * Keeps the master data, a zip of text files, in step with the server at login and on later
 * refreshes. LoadMasterData sends the stored game-data version to the server, first seeding it
 * from a bundled asset if none is stored. It records the returned zip info in the shared Assets
 * state. DownloadMasterData must run after it, because it reads Assets.MasterDataInfo to fetch and
 * unpack that zip. RefreshMasterData does the check, download, unpack and constant-data reload in
 * one pass. Every download shares the retry counter StaticObjects.Instance.CacheHelperRetryCount.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using Ionic.Zip;
using UnityEngine;
using Melvator.Data;
using Melvator.GameAction.Login;
using Melvator.Log;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;
using Melvator.UI;
using Melvator.Util;
using Melvator.UnityUtils;

namespace Melvator.Helper
{
    class LoginHelper
    {
        public static IEnumerator LoadMasterData(Title monoTitle)
        {
            string currentGameDataVer = ResourceHelper.GetGameDataVersion ();
            // An empty stored version means none was saved yet, so the version text bundled in
            // Resources is used and saved.
            if (string.IsNullOrEmpty(currentGameDataVer)) {
                // SDK初めて起動時に導入されたqltから読み込む
                TextAsset qltVersionAsset = Resources.Load<TextAsset>("Assets/Basics/qlt_version");
                if (qltVersionAsset != null && qltVersionAsset.bytes != null) {
                    string qltVersion = Encoding.UTF8.GetString(qltVersionAsset.bytes);
                    if (!string.IsNullOrEmpty (qltVersion)) {
                        ResourceHelper.SetGameDataVersion (qltVersion);
                        currentGameDataVer = qltVersion;
                    }
                }
            }
            // The version sent here can still be empty if the bundled version asset is missing or
            // empty.
            var dataCheckAction = new DataCheckInfoAction(null, Version.ToAppVersion(), null, currentGameDataVer);
            var dataCheckLoader = new URLLoader<ResponseDataInfo>(dataCheckAction);
            yield return monoTitle.StartCoroutine(dataCheckLoader.Load());
            // Dequeue runs before the response is checked, so it happens on both the error path
            // and the success path.
            NetworkBehaviour.Instance.Dequeue();
            if (dataCheckLoader.response == null || dataCheckLoader.response.IsError())
            {
                // A null response is shown as ResultType.Invalid. The coroutine then ends with
                // Assets.MasterDataInfo left unchanged.
                var resultType = dataCheckLoader.response != null ? dataCheckLoader.response.Result : ResultType.Invalid;
                monoTitle.ShowMessage(resultType, null);
                yield break;
            }
            // マスターデータzip情報
            Assets.MasterDataInfo = dataCheckLoader.response.ZipInfo;
            // A null ZipInfo leaves the download size and count totals untouched.
            if (Assets.MasterDataInfo != null)
            {
                // アセットのダウンロード容量総計 とmasterdataダウンロードログ送信用
                Assets.TotalSizeNeedDownload += Assets.MasterDataInfo.Size;
                Assets.NonCachedByQltCount++;
            }
        }

        /// <summary>
        /// qltファイルダウンロード
        /// </summary>
        public static IEnumerator DownloadMasterData(Title monoTitle)
        {
            // マスターデータ
            if (Assets.MasterDataInfo != null)
            {
                bool downloaded = false;
                // The coroutine waits for DownLoadMasterDataZip to finish, so downloaded is
                // already final when it is checked below.
                yield return monoTitle.StartCoroutine(DownLoadMasterDataZip(monoTitle, Assets.MasterDataInfo.Url, zipBytes =>
                {
                    // An extraction failure only shows DiskFull. Downloaded is still set to true
                    // and the progress counters still advance.
                    ExtractMasterDataZip(zipBytes, () => 
                    {
                        monoTitle.ShowMessage(ResultType.DiskFull, null);
                    });
                    downloaded = true;
                    StaticObjects.Instance.CacheHelperRetryCount = 0;
                    Assets.DownloadedSizeQlt += Assets.MasterDataInfo.Size;
                    Assets.DownloadedCount++;
                    monoTitle.ShowAssetDownloadProgress();
                }, isRestart =>
                {
                    // This runs only after three failed attempts. Downloaded stays false, so the
                    // stored version is not changed.
                    monoTitle.ShowMessage(ResultType.NetworkException, null);
                }));
                if (downloaded)
                {
                    // The version is saved only after a successful download, so a failed one is
                    // checked again next time.
                    ResourceHelper.SetGameDataVersion(Assets.MasterDataInfo.GameDataVersion);
                }
            }
            else if (string.IsNullOrEmpty(ResourceHelper.LoadText("SettingData.qlt")))
            {
                // The bundled zip is used only when the server offered no zip and SettingData.qlt
                // has no saved text. The stored version is not changed on this path.
                TextAsset mesterAsset = Resources.Load("Assets/Basics/qlt", typeof(TextAsset)) as TextAsset;
                if (mesterAsset != null && mesterAsset.bytes != null)
                {
                    ExtractMasterDataZip(mesterAsset.bytes, () =>
                    {
                        monoTitle.ShowMessage(ResultType.DiskFull, null);
                    });
                }
            }
        }

        /// <summary>
        /// マスターデータ解凍
        /// </summary>
        private static void ExtractMasterDataZip(byte[] zipBytes, System.Action errorCallback = null)
        {
            // The whole zip is held in memory, and each entry is read back as text before it is
            // saved.
            using (var memStream = new MemoryStream(zipBytes))
            using (ZipFile zip = ZipFile.Read(memStream))
            {
                foreach (ZipEntry entry in zip)
                {
                    using (MemoryStream output = new MemoryStream())
                    {
                        entry.Extract(output);

                        // Extract leaves the stream at its end, so without this rewind ReadToEnd
                        // would return an empty string.
                        output.Position = 0;
                        string text = new StreamReader(output).ReadToEnd();

                        var filePath = Path.Combine(ResourceHelper.Path, entry.FileName);
                        // An entry such as "../x.qlt" resolves outside ResourceHelper.Path, so it
                        // is logged and skipped. The other entries are still saved.
                        if (!IsInsideFolder(ResourceHelper.Path, filePath))
                        {
                            Debug.LogErrorFormat("ExtractMasterDataZip skipped entry: {0}", entry.FileName);
                            continue;
                        }
                        // The error callback is passed for each entry, so it can fire more than
                        // once for one zip.
                        ResourceHelper.SaveText(filePath, text, errorCallback);          
                    }
                }
            }
        }

        /// <summary>
        /// Compares full paths. The separator added to the base keeps "/res" from matching
        /// "/resX/a". The check is ordinal, so it is case-sensitive. An empty argument becomes "."
        /// (the current directory).
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string filePath)
        {
            string baseFull = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseFull += Path.DirectorySeparatorChar;
            }
            string fileFull = Path.GetFullPath(string.IsNullOrEmpty(filePath) ? "." : filePath);
            return fileFull.StartsWith(baseFull, StringComparison.Ordinal);
        }

        /// <summary>
        /// マスターデータダウンロード
        /// </summary>
        private static IEnumerator DownLoadMasterDataZip(MonoBehaviour coroutineBehaviour, string url, Action<byte[]> result, Action<bool> restart)
        {
            bool succeed = false;
            while (!succeed)
            {
                // The counter is shared and is not reset on entry. Three failures counted so far
                // make restart(true) run and end the loop without a result.
                if (StaticObjects.Instance.CacheHelperRetryCount >= 3)
                {
                    restart(true);
                    break;
                }

                WWW www = new WWW(url);
                yield return www;

                // A download error or null bytes counts as one failure. The next attempt starts at
                // once, with no delay.
                if (www.error != null || www.bytes == null)
                {
                    Debug.LogErrorFormat("DownLoadMasterDataZip Download Error: {0} url: {1}", www.error, url);
                    StaticObjects.Instance.CacheHelperRetryCount++;
                }
                else
                {
                    // The callback runs before Dispose, while the downloaded bytes are still held.
                    result(www.bytes); 
                    succeed = true;
                }

                www.Dispose();
                www = null;
            }

            // The counter is reset after both success and giving up, so the next download starts
            // again from zero.
            StaticObjects.Instance.CacheHelperRetryCount = 0;
        }
        /// <summary>
        /// Runs on NetworkBehaviour.Instance instead of a Title. Any failed step calls
        /// updateCallback(false) and stops.
        /// </summary>
        public static IEnumerator RefreshMasterData(Action<bool> updateCallback = null)
        {
            var gameDataVersion = ResourceHelper.GetGameDataVersion ();
            var dataCheckAction = new DataCheckInfoAction(null, Version.ToAppVersion(), null, gameDataVersion);
            URLLoader<ResponseDataInfo> dataCheckLoader = new URLLoader<ResponseDataInfo>(dataCheckAction);
            var networkBehaviour = NetworkBehaviour.Instance;
            yield return networkBehaviour.StartCoroutine(dataCheckLoader.Load());
            NetworkBehaviour.Instance.Dequeue();
            if (dataCheckLoader.response == null || dataCheckLoader.response.IsError())
            {
                if (updateCallback != null) {
                    updateCallback (false);
                }
                yield break;
            }
            var dataZipInfo = dataCheckLoader.response.ZipInfo;
            if (dataZipInfo == null)
            {
                if (updateCallback != null) {
                    updateCallback (false);
                }
                yield break;
            }
            Melvator.Log.Logger.Instance.LogErrorFormat ("RefreshMasterData", "gameDataVersion {0}", dataZipInfo.GameDataVersion);
            var url = dataZipInfo.Url;
            bool downloaded = false;
            // The restart callback does nothing, so three failures only leave downloaded false.
            // Extraction errors are not reported here.
            yield return networkBehaviour.StartCoroutine(DownLoadMasterDataZip(networkBehaviour, url, zipBytes =>
            {
                ExtractMasterDataZip(zipBytes);
                downloaded = true;
            }, restart =>
            {
            }));
            if (!downloaded)
            {
                if (updateCallback != null) {
                    updateCallback (false);
                }
                yield break;
            }
            // The new version is saved before the reloads below, which read the freshly unpacked
            // files.
            ResourceHelper.SetGameDataVersion (dataZipInfo.GameDataVersion);
            //Masterのデータ更新
            var updateData = dataCheckLoader.response.UpdateData;
            // ConstData is reloaded and then updated with the response's UpdateData. After that
            // come EventConstData and the local UI script, and true is reported last.
            ConstData.ReloadInstance (true);
            ConstData.UpdateInstance (updateData);
            EventConstData.ReloadInstance (true);

            UIHelper.InitLocalScript ();
            if (updateCallback != null) {
                updateCallback (true);
            }
        }
    }
}
