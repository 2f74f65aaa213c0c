/*
 * Manages the game data folder under Application.persistentDataPath: it creates the folder on
 * first use, reads and writes text files there, splits QuestData.qlt into per-quest files and
 * computes MD5 hashes of the .qlt files. Per-file hashes are cached per folder in
 * MasterMd5HashAtPath, and a hash of those hashes is kept in _masterMd5HashOfHash, which
 * LoadMasterDataHashInfo refreshes each time it runs. Text can also be stored AES-encrypted as
 * Base64, with the key and IV derived from fixed byte arrays.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Linq;

using UnityEngine;
using Melvator.Log;
using Melvator.UnityUtils;
using System.Collections;

namespace Melvator.Util
{
    public static class ResourceHelper
    {
        private static string tempPath = null;

        /// <summary>
        /// Combined with the persistent data path once and cached; the folder is created on the
        /// first read, so later callers can expect it to exist unless it is deleted.
        /// </summary>
        public static string Path
        {
            get
            {
                if (tempPath == null)
                {
                    tempPath = System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, "Data");
                    if (!Directory.Exists(tempPath))
                    {
                        Directory.CreateDirectory(tempPath);
                    }
                }
                return tempPath;
            }
        }

        public static string DataUrl
        {
            // Appends "/Data" to Define.GameServerURL on every read.
            get { return string.Format("{0}/Data", Define.GameServerURL); }
        }

        /// <summary>
        /// Deletes only top-level files; subfolders such as Quests and their files are left in
        /// place.
        /// </summary>
        public static void ClearData()
        {
            if (!Directory.Exists(Path))
                return;

            var files = Directory.GetFiles(Path);

            foreach (var path in files)
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Writing to a path containing "QuestData" but not "Adv" raises the flag that
        /// SplitAndSaveQuestData clears.
        /// </summary>
        public static void SaveText(string path, string content, System.Action errorCallback = null)
        {
            // check disk full exception
            try
            {
                File.WriteAllText(path, content);

                // check refresh quest data
                if (path.Contains("QuestData") && !path.Contains("Adv"))
                {
                    GameSettings.SetFlagToRenewQuestData = true;
                }
            }
            catch (Exception ex)
            {
                // Only exceptions whose message or stack trace mention "disk full" are logged and
                // reported through errorCallback; every other exception is caught and ignored.
                if ((ex.StackTrace != null && ex.StackTrace.ToLower().Contains("disk full"))
                    || (ex.Message != null && ex.Message.ToLower().Contains("disk full")))
                {
                    Log.Logger.Instance.LogErrorFormat("ResourceHelper_SaveText", "{0} {1}", ex.StackTrace, ex.Message);

                    if (errorCallback != null)
                        errorCallback.Invoke();
                }

            }
        }

        /// <summary>
        /// Splits QuestData.qlt by lines: the first and last lines are dropped, lines are gathered
        /// until one containing "}," ends a chunk, and each chunk is written to
        /// Quests/QuestData{Id}.qlt, where Id comes from the most recent line containing "Id".
        /// </summary>
        public static void SplitAndSaveQuestData(System.Action errorCallback = null)
        {
            try
            {
                String temp_q_path = System.IO.Path.Combine(ResourceHelper.Path, "QuestData.qlt");
                var tempStr = LoadText("QuestData.qlt");
                var temp_new_q_dir = System.IO.Path.Combine(temp_q_path.Replace("QuestData.qlt", string.Empty), "Quests");
                if (!Directory.Exists(temp_new_q_dir))
                {
                    Directory.CreateDirectory(temp_new_q_dir);
                }

                //파일 라인수
                int count;
                string fileName = string.Empty;
                string temp_q_path2 = string.Empty;

                // Splits on '\n' only, so a '\r' from Windows line endings stays at the end of
                // each line and is copied into the output.
                string[] lines = tempStr.Split('\n');
                count = lines.Length;

                StringBuilder outputStr = new System.Text.StringBuilder();
                outputStr.AppendLine("{");

                // Starting at 1 and stopping before count - 1 leaves out the source's first and
                // last lines.
                for (int i = 1; i < count - 1; i++)
                {
                    if (lines[i].Contains("},"))
                    {
                        // Two closing braces are written in place of the "}," line, the second
                        // matching the "{" that starts each chunk.
                        outputStr.AppendLine("}");
                        outputStr.AppendLine(@"}");

                        // If a chunk has no "Id" line, fileName still holds the previous value and
                        // that earlier file is overwritten.
                        temp_q_path2 = temp_q_path.Replace("QuestData.qlt", System.IO.Path.Combine("Quests", string.Format("QuestData{0}.qlt", fileName)));
                        File.WriteAllText(temp_q_path2, outputStr.ToString());
                        outputStr.Length = 0;
                        outputStr.AppendLine("{");
                    }
                    else
                    {
                        outputStr.AppendLine(lines[i]);
                        //if line contains "Id" then set fileName.
                        if (lines[i].Contains("\"Id\""))
                        {
                            // Removes the key and the trailing quote-comma, then trims; the line
                            // "Id": "q1", becomes q1.
                            fileName = lines[i].Replace("\"Id\": \"", string.Empty).Replace("\",", string.Empty).Trim();
                        }
                    }
                }

                // The chunk left after the loop gets a single closing brace and is written under
                // the last Id read.
                outputStr.AppendLine(@"}");
                temp_q_path2 = temp_q_path.Replace("QuestData.qlt", string.Format("Quests/{0}{1}.qlt", "QuestData", fileName));
                File.WriteAllText(temp_q_path2, outputStr.ToString());

                // Clears the flag that SaveText raises for QuestData files.
                GameSettings.SetFlagToRenewQuestData = false;
            }
            catch (Exception ex)
            {
                // Same disk-full filter as SaveText; any other failure while splitting is ignored,
                // leaving whatever files were already written.
                if ((ex.StackTrace != null && ex.StackTrace.ToLower().Contains("disk full"))
                    || (ex.Message != null && ex.Message.ToLower().Contains("disk full")))
                {
                    Log.Logger.Instance.LogErrorFormat("ResourceHelper_SaveText", "{0} {1}", ex.StackTrace, ex.Message);

                    if (errorCallback != null)
                        errorCallback.Invoke();
                }
            }
        }

        /// <summary>
        /// All work happens synchronously on the first MoveNext; the loaded flag is false only
        /// during that call.
        /// </summary>
        public static IEnumerator GetMasterDataHashInfoCoroutine()
        {
            string path = Path;
            ResourceHelper.IsMasterDataHashInfoLoaded = false;
            GetMasterDataHashInfo(path);
            ResourceHelper.IsMasterDataHashInfoLoaded = true;
            yield break;
        }

        /// <summary>
        /// Keyed by folder path, each value mapping a .qlt file name to its hash record.
        /// </summary>
        static Dictionary<string, Dictionary<string, MasterFileInfo>> MasterMd5HashAtPath = null;
        public static bool IsMasterDataHashInfoLoaded = false;

        /// <summary>
        /// Returns the cached map for the folder when it has at least one entry; a missing or empty
        /// entry is reloaded from disk and stored, so an empty folder is rescanned on every call.
        /// </summary>
        public static Dictionary<string, MasterFileInfo> GetMasterDataHashInfo(string path = null)
        {
            if (string.IsNullOrEmpty(path))
                path = Path;

            if (MasterMd5HashAtPath != null)
            {
                if (MasterMd5HashAtPath.ContainsKey(path) && 0 < MasterMd5HashAtPath[path].Count)
                {
                    return MasterMd5HashAtPath[path];
                }
            }
            else
            {
                MasterMd5HashAtPath = new Dictionary<string, Dictionary<string, MasterFileInfo>>();
            }

            var result = LoadMasterDataHashInfo(path);
            MasterMd5HashAtPath[path] = result;
            return result;
        }

        private static string _masterMd5HashOfHash = null;

        /// <summary>
        /// Computed once and then returned for any path; only LoadMasterDataHashInfo overwrites it.
        /// Hashes are joined with commas in the dictionary's enumeration order before hashing.
        /// </summary>
        public static string GetMasterDataHashOfHash(string path)
        {
            if (_masterMd5HashOfHash == null)
            {
                var masterMd5HashInfo = GetMasterDataHashInfo(path);
                _masterMd5HashOfHash = GetMd5Hash(string.Join(",", masterMd5HashInfo.Select(pair => pair.Value.hash).ToArray()));
            }

            return _masterMd5HashOfHash;
        }

        /// <summary>
        /// Lists .qlt files directly in path but reads each through LoadText(fileName), which reads
        /// from the default Path. Files with empty text are left out, and a missing path is created
        /// and null returned.
        /// </summary>
        public static Dictionary<string, MasterFileInfo> LoadMasterDataHashInfo(string path)
        {
            Dictionary<string, MasterFileInfo> result = new Dictionary<string, MasterFileInfo>();

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
                return null;
            }

            var files = Directory.GetFiles(path, "*.qlt", SearchOption.TopDirectoryOnly);
            foreach (var file in files)
            {
                var fileName = System.IO.Path.GetFileName(file);
                var text = LoadText(fileName);
                if (string.IsNullOrEmpty(text))
                    continue;

                string hash = GetMd5Hash(text);
                MasterFileInfo info = new MasterFileInfo();
                info.fileName = fileName;
                info.hash = hash;
                // fileSize counts characters of the read text, not bytes on disk.
                info.fileSize = text.Length;
                result[fileName] = info;
            }

            // Every load also refreshes the shared hash of hashes.
            _masterMd5HashOfHash = GetMd5Hash(string.Join(",", result.Select(pair => pair.Value.hash).ToArray()));

            return result;
        }

        public static string GetGameDataVersion()
        {
            // A missing version file reads as an empty string.
            return File.Exists(GameDataVersionPath) ? File.ReadAllText(GameDataVersionPath) : string.Empty;
        }

        public static void SetGameDataVersion(string gameDataVersion)
        {
            File.WriteAllText(GameDataVersionPath, gameDataVersion);
        }

        public static string GameDataVersionPath
        {
            get { return System.IO.Path.Combine(Path, "_GameDataVersion.txt"); }
        }

        /// <summary>
        /// Concatenates the text of every top-level .qlt file in the order Directory.GetFiles
        /// returns them and hashes the result; returns "none" after creating the folder when it did
        /// not exist.
        /// </summary>
        public static string Md5
        {
            get
            {
                if (!Directory.Exists(Path))
                {
                    Directory.CreateDirectory(Path);
                    return "none";
                }

                var files = Directory.GetFiles(Path, "*.qlt", SearchOption.TopDirectoryOnly);
                StringBuilder builder = new StringBuilder();
                foreach (var file in files)
                {
                    builder.Append(LoadText(System.IO.Path.GetFileName(file)));
                }
                return GetMd5Hash(builder.ToString());
            }
        }

        /// <summary>
        /// Produces 32 lowercase hex characters from the MD5 of the UTF-8 bytes, so equal text
        /// always yields an equal string.
        /// </summary>
        public static string GetMd5Hash(string input)
        {
            using (MD5 md5Hash = MD5.Create())
            {
                // Convert the input string to a byte array and compute the hash.
                byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

                // Create a new Stringbuilder to collect the bytes
                // and create a string.
                StringBuilder sBuilder = new StringBuilder();

                // Loop through each byte of the hashed data 
                // and format each one as a hexadecimal string.
                for (int i = 0; i < data.Length; i++)
                {
                    sBuilder.Append(data[i].ToString("x2"));
                }

                // Return the hexadecimal string.
                return sBuilder.ToString();
            }
        }

        public static string LoadText(string fileName)
        {
            return LoadText(Path, fileName);
        }

        /// <summary>
        /// A missing file logs a warning and returns an empty string instead of throwing.
        /// </summary>
        public static string LoadText(string path, string fileName)
        {
            var tempPath = System.IO.Path.Combine(path, fileName);

            if (!File.Exists(tempPath))
            {
                Melvator.Log.Logger.Instance.LogWarningFormat("ErrorLoad", "Text not exist files: {0}", tempPath);
                return string.Empty;
            }

            return File.ReadAllText(tempPath);
        }

        /// <summary>
        /// Empty or missing files return an empty string without attempting decryption.
        /// </summary>
        public static string LoadTextWithDecryption(string fileName)
        {
            string text = LoadText(fileName);
            if (string.IsNullOrEmpty(text))
                return string.Empty;

            return AESDecrypt(text);
        }

        /// <summary>
        /// Empty content writes nothing, so any existing file at path is left as it was.
        /// </summary>
        public static void SaveTextWithEncryption(string path, string content)
        {
            if (string.IsNullOrEmpty(content))
                return;

            string encryptText = AESEncrypt256(content);
            SaveText(path, encryptText);
        }

        private static readonly byte[] PaswordBytes = Encoding.UTF8.GetBytes("ENCRYPTION_PASSWORD_PLACEHOLDER");
        private static readonly byte[] SaltBytes = Encoding.UTF8.GetBytes("ENCRYPTION_SALT_PLACEHOLDER");

        public static string AESEncrypt256(string inputText)
        {
            try
            {
                // The same password, salt and 100 iterations give the same bytes each time; the
                // first 32 become the AES-256 key and the next 16 the IV, so AESDecrypt derives
                // the identical pair.
                var rawKeyData = new Rfc2898DeriveBytes(PaswordBytes, SaltBytes, 100);

                byte[] key = rawKeyData.GetBytes(32);
                byte[] IV = rawKeyData.GetBytes(16);

                // RijndaelManaged defaults to 128-bit blocks, CBC mode and PKCS7 padding, which
                // makes this standard AES.
                RijndaelManaged aesAlg = new RijndaelManaged();

                // Encoding.Unicode is UTF-16 little-endian; AESDecrypt decodes with the same
                // encoding to get the text back.
                byte[] buffer = Encoding.Unicode.GetBytes(inputText);
                ICryptoTransform encryptor = aesAlg.CreateEncryptor(key, IV);

                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        csEncrypt.Write(buffer, 0, buffer.Length);
                        // Writes the final padded block before the stream is read; without it the
                        // last block would be missing from the output.
                        csEncrypt.FlushFinalBlock();

                        byte[] encrypted = msEncrypt.ToArray();
                        return Convert.ToBase64String(encrypted);
                    }
                }
            }
            catch (Exception)
            {
                // Any failure is logged and the input returned unchanged, so callers get the
                // plaintext back instead of an exception.
                Debug.LogError("AESEncrypt256" + inputText);
                return inputText;
            }
        }

        public static string AESDecrypt(string inputText)
        {
            try
            {
                RijndaelManaged aesAlg = new RijndaelManaged();
                // Non-Base64 input throws a FormatException here, which the catch turns into
                // returning the input unchanged.
                byte[] buffer = Convert.FromBase64String(inputText);

                var rawKeyData = new Rfc2898DeriveBytes(PaswordBytes, SaltBytes, 100);

                byte[] key = rawKeyData.GetBytes(32);
                byte[] IV = rawKeyData.GetBytes(16);

                ICryptoTransform decyptor = aesAlg.CreateDecryptor(key, IV);

                using (MemoryStream msDecrypt = new MemoryStream(buffer))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decyptor, CryptoStreamMode.Read))
                    {
                        // Padding only adds bytes, so the ciphertext length is enough room for the
                        // plaintext.
                        byte[] decrypted = new byte[buffer.Length];
                        int cnt = csDecrypt.Read(decrypted, 0, decrypted.Length);

                        // Decodes only the cnt bytes actually read, not the whole buffer.
                        return Encoding.Unicode.GetString(decrypted, 0, cnt);
                    }
                }
            }
            catch (Exception)
            {
                Debug.LogError("AESDecrypt" + inputText);
                return inputText;
            }
        }
    }
}
