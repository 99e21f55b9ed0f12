// Stand-in for the game's server: the static content and game items it serves, read from its data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Branevia.Pepe.Common.AssetFileSystem;
using Branevia.Pepe.Common.FileManagement.GameContent.Bundles;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Pepe.Client.Services.Transport.Data.Game.Item.Title;
using Pepe.Client.Services.Transport.Model;
using Pepe.Client.Services.Transport.PlayerModel;

namespace GameServer
{
    /// <summary>
    /// The data folder (stubs/GameServer/data): <c>game-items.json</c> (the game items, a TListModelsResponse, with
    /// the files of <c>game-items/</c>, one per area, merged in),
    /// <c>game-titles.json</c> (the player titles, a TListGameTitleResponse),
    /// <c>new-player.json</c> (the models of a newly registered player, a TListPlayerModelsResponse, with the files of
    /// <c>new-player/</c> merged in), and
    /// <c>content.json</c>, which names for each static content type (TEGameContentType) the CDN folder the game
    /// fetches it from and the folder of its files (relative to the data folder, so that the battle's own files under
    /// 001_BraneviaPepe/StreamingAssets are served where they are), or the one file of it. Each archive is the folder's
    /// files as a .tgz (or the file gzipped), its version a hash of them; the game downloads it from
    /// cdn/&lt;CDN folder&gt;/&lt;version&gt;/&lt;path of the file name the game gives it&gt;. A type whose one file is
    /// the bundle list (a BundleEntryListContainer) names in <c>Files</c> the folder of the bundles: the list is served
    /// with each entry's size and integrity check (the file's CRC32, as the client checks it) taken from its file, and
    /// each listed bundle at cdn/&lt;CDN folder&gt;/&lt;version&gt;/&lt;platform&gt;/&lt;its LocalPath&gt;.
    /// </summary>
    public sealed class Content
    {
        public const string CdnFolder = "cdn";

        public sealed class ContentType
        {
            public string Cdn;
            public string Folder;
            public string File;
            public string Files;
        }

        private readonly string _folder;
        private readonly Dictionary<string, ContentType> _types;
        private readonly Dictionary<string, byte[]> _archives = new Dictionary<string, byte[]>(StringComparer.Ordinal);
        private readonly Dictionary<string, string> _versions = new Dictionary<string, string>(StringComparer.Ordinal);
        private readonly Dictionary<string, HashSet<string>> _listed = new Dictionary<string, HashSet<string>>(StringComparer.Ordinal);

        public Content(string folder)
        {
            _folder = folder;
            _types = Read<Dictionary<string, ContentType>>("content.json");
            GameItems = ReadMerged<TListModelsResponse>("game-items");
            GameItems.DataModelVersion = Hash(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(GameItems)));
            Titles = Read<TListGameTitleResponse>("game-titles.json");
        }

        public TListModelsResponse GameItems { get; private set; }

        /// <summary>The titles a player can hold (<c>game-titles.json</c>).</summary>
        public TListGameTitleResponse Titles { get; private set; }

        /// <summary>The models of a new player, read afresh for each one.</summary>
        public TListPlayerModelsResponse NewPlayer()
        {
            return ReadMerged<TListPlayerModelsResponse>("new-player");
        }

        /// <summary>The content types (TEGameContentType names) that the data folder holds.</summary>
        public IEnumerable<string> Types
        {
            get { return _types.Keys; }
        }

        /// <summary>The version of the content type's archive.</summary>
        public string Version(string type)
        {
            Build(type);
            return _versions[type];
        }

        /// <summary>
        /// The listed bundle that the CDN path (&lt;CDN folder&gt;/&lt;version&gt;/&lt;platform&gt;/&lt;LocalPath&gt;) names, or
        /// the archive that it names (&lt;CDN folder&gt;/&lt;version&gt;/&lt;file&gt;.gz or .tgz), or null.
        /// </summary>
        public byte[] Archive(string cdnPath)
        {
            string[] parts = cdnPath.Split('/');
            string type = _types.Where(t => parts.Length >= 3 && t.Value.Cdn == parts[0]).Select(t => t.Key).FirstOrDefault();
            if (type == null || Version(type) != parts[1]) return null;
            string bundle = string.Join("/", parts.Skip(3));
            if (_listed.ContainsKey(type) && _listed[type].Contains(bundle)) return File.ReadAllBytes(Path.Combine(_folder, _types[type].Files, bundle));
            return cdnPath.EndsWith("gz", StringComparison.Ordinal) ? _archives[type] : null;
        }

        private void Build(string type)
        {
            if (_archives.ContainsKey(type)) return;
            if (_types[type].File != null)
            {
                byte[] file = _types[type].Files != null ? BundleList(type) : System.IO.File.ReadAllBytes(Path.Combine(_folder, _types[type].File));
                var gzipped = new MemoryStream();
                using (var gzip = new GZipOutputStream(gzipped) { IsStreamOwner = false })
                {
                    gzip.Write(file, 0, file.Length);
                }

                _archives[type] = gzipped.ToArray();
                _versions[type] = Hash(file);
                return;
            }

            string root = Path.GetFullPath(Path.Combine(_folder, _types[type].Folder));
            string[] files = Directory.GetFiles(root, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal).ToArray();
            var bytes = new MemoryStream();
            using (var gzip = new GZipOutputStream(bytes) { IsStreamOwner = false })
            using (var tar = new TarOutputStream(gzip, Encoding.UTF8))
            {
                foreach (string file in files)
                {
                    byte[] data = File.ReadAllBytes(file);
                    TarEntry entry = TarEntry.CreateTarEntry(Path.GetRelativePath(root, file).Replace('\\', '/'));
                    entry.Size = data.Length;
                    tar.PutNextEntry(entry);
                    tar.Write(data, 0, data.Length);
                    tar.CloseEntry();
                }
            }

            var hashed = new MemoryStream();
            foreach (string file in files)
            {
                byte[] name = Encoding.UTF8.GetBytes(Path.GetRelativePath(root, file));
                hashed.Write(name, 0, name.Length);
                byte[] data = File.ReadAllBytes(file);
                hashed.Write(data, 0, data.Length);
            }

            _archives[type] = bytes.ToArray();
            _versions[type] = Hash(hashed.ToArray());
        }

        /// <summary>The type's bundle list, each entry's size and integrity check those of its file.</summary>
        private byte[] BundleList(string type)
        {
            var list = Read<BundleEntryListContainer>(_types[type].File);
            foreach (BundleEntry entry in list.BundleEntryList)
            {
                byte[] bundle = File.ReadAllBytes(Path.Combine(_folder, _types[type].Files, entry.LocalPath));
                entry.Size = bundle.Length;
                entry.IntegrityCheck = AssetFileUtil.GetHashFromFile(bundle);
            }

            _listed[type] = new HashSet<string>(list.BundleEntryList.Select(e => e.LocalPath), StringComparer.Ordinal);
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(list));
        }

        /// <summary>
        /// &lt;name&gt;.json merged with each file of the folder &lt;name&gt;/ (one per area of the game, in the order
        /// of their names): their lists are joined, their other fields set.
        /// </summary>
        private T ReadMerged<T>(string name)
        {
            JObject merged = JObject.Parse(File.ReadAllText(Path.Combine(_folder, name + ".json")));
            string parts = Path.Combine(_folder, name);
            if (Directory.Exists(parts))
            {
                foreach (string part in Directory.GetFiles(parts, "*.json").OrderBy(f => f, StringComparer.Ordinal))
                {
                    merged.Merge(JObject.Parse(File.ReadAllText(part)), new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Concat });
                }
            }

            T value = merged.ToObject<T>();
            Complete(value);
            return value;
        }

        /// <summary>A file of the data folder read as T, its missing lists and maps made empty.</summary>
        public T Read<T>(string file)
        {
            T value = JsonConvert.DeserializeObject<T>(File.ReadAllText(Path.Combine(_folder, file)));
            Complete(value);
            return value;
        }

        /// <summary>
        /// Gives every list, set and map field of the struct (and of the structs in it) that the data leaves out an
        /// empty one, as the server sends them: the data files name only what is not empty.
        /// </summary>
        public static void Complete(object value)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) return;
            if (value is System.Collections.IDictionary map)
            {
                foreach (object item in map.Values) Complete(item);
                return;
            }

            if (value is System.Collections.IEnumerable items)
            {
                foreach (object item in items) Complete(item);
                return;
            }

            foreach (var property in value.GetType().GetProperties())
            {
                if (property.GetCustomAttributes(typeof(Pepe.Client.Services.Common.ThriftFieldAttribute), true).Length == 0) continue;
                Type type = property.PropertyType;
                object field = property.GetValue(value);
                if (field == null && type != typeof(string) && !type.IsInterface && !type.IsAbstract &&
                    typeof(System.Collections.IEnumerable).IsAssignableFrom(type))
                {
                    field = Activator.CreateInstance(type);
                    property.SetValue(value, field);
                }

                Complete(field);
            }
        }

        private static string Hash(byte[] data)
        {
            using (SHA1 sha = SHA1.Create())
            {
                return BitConverter.ToString(sha.ComputeHash(data)).Replace("-", "").Substring(0, 12).ToLowerInvariant();
            }
        }
    }
}
