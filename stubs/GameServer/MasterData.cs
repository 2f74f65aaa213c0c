// Stand-in for the game server's file host (CDN) and master data: the files of data/. The tables
// (data/tables, the *.qlt files that ConstData and JsonStore read) are laid where the game's own
// code reads them in this process too, so the rules run on the same master data the client gets,
// and zipped for the client's download; their version is the hash of their contents. Any other
// file of data/ is served at its path (app info, server info: ServerInfo.GetFileName's folder,
// whose files are handed out with their Url set to this server).
using System;
using System.IO;
using System.Linq;
using System.Text;
using Ionic.Zip;
using Melvator.Data;
using Melvator.Util;
using Melvator.Util.StaticRoutes;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class MasterData
    {
        public const string TablesFolder = "tables";

        readonly string serverUrl;
        byte[] zip;

        public MasterData(string folder, string serverUrl)
        {
            Folder = Path.GetFullPath(folder);
            this.serverUrl = serverUrl;
        }

        public string Folder { get; private set; }
        /// <summary>The hash of the tables' names and contents.</summary>
        public string Version { get; private set; }
        public string ZipUrl { get { return string.Format("{0}/Data/{1}.zip", serverUrl, Version); } }
        public int ZipSize { get { return zip.Length; } }

        public void Load()
        {
            string tables = Path.Combine(Folder, TablesFolder);
            var files = Directory.GetFiles(tables, "*.qlt", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal).ToList();
            ResourceHelper.ClearData();
            var hashed = new StringBuilder();
            using (var archive = new ZipFile())
            {
                foreach (var file in files)
                {
                    string name = file.Substring(tables.Length + 1).Replace('\\', '/');
                    string text = File.ReadAllText(file, Encoding.UTF8);
                    hashed.Append(name).Append('\n').Append(text).Append('\n');
                    archive.AddEntry(name, Encoding.UTF8.GetBytes(text));

                    string target = Path.Combine(ResourceHelper.Path, name);
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.WriteAllText(target, text);
                }
                using (var output = new MemoryStream())
                {
                    archive.Save(output);
                    zip = output.ToArray();
                }
            }
            Version = ResourceHelper.GetMd5Hash(hashed.ToString());
            ConstData.ReloadInstance(true);
            EventConstData.ReloadInstance();
            L.InitLocalScript();
        }

        /// <summary>The bytes served at that path, or null.</summary>
        public byte[] GetFile(string path)
        {
            if (path == string.Format("/Data/{0}.zip", Version))
                return zip;
            string relative = path.TrimStart('/');
            if (relative.Length == 0 || relative.Split('/').Contains(".."))
                return null;
            string file = Path.Combine(Folder, relative);
            if (!File.Exists(file))
                return null;
            if (Path.GetDirectoryName(relative) != Path.GetDirectoryName(ServerInfo.GetFileName(string.Empty, false)))
                return File.ReadAllBytes(file);

            // A server info points the client at this server.
            var info = JObject.Parse(File.ReadAllText(file, Encoding.UTF8));
            info["Url"] = serverUrl;
            return Encoding.UTF8.GetBytes(info.ToString());
        }
    }
}
