// Stand-in for the Unity engine: Resources (data read from 001_BraneviaPepe/Resources, blank art), TextAsset and JsonUtility.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset() : this("") { }

        public TextAsset(string text)
        {
            this.text = text ?? "";
            data = System.Text.Encoding.UTF8.GetBytes(this.text);
        }

        internal TextAsset(byte[] bytes)
        {
            data = bytes;
            text = System.Text.Encoding.UTF8.GetString(bytes);
        }

        public string text { get; }

        public byte[] bytes => data;

        public override string ToString() => text;
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    /// <summary>
    /// Resources.Load(path) reads <c>001_BraneviaPepe/Resources/&lt;path&gt;.json</c> (the folder is found by walking up from the
    /// current directory and from the program's directory): a ScriptableObject type gets a new instance filled by JsonUtility,
    /// a TextAsset the file's text (also from .txt, .bytes, .xml, .csv), a GameObject (a prefab that the code looks into) a
    /// blank object with the components and blank children that its .json lists. Art (Sprite, Texture, GameObject, AnimationClip,
    /// Material, AudioClip...) has no file: it is a blank placeholder object, which a ScriptableObject's file names by its
    /// path where the asset refers to it. The same path and type give the same object.
    /// Load(path) without a type: a .json file whose top-level "m_Script" names a ScriptableObject type, or whose file name
    /// (without spaces) is such a type's name, is that type; any other file is a TextAsset.
    /// </summary>
    public static class Resources
    {
        static readonly string[] TextExtensions = { ".json", ".txt", ".bytes", ".xml", ".csv" };
        static readonly Type[] ArtTypes =
        {
            typeof(GameObject), typeof(Sprite), typeof(Texture), typeof(AnimationClip), typeof(Material), typeof(AudioClip),
            typeof(RuntimeAnimatorController), typeof(Font), typeof(Mesh), typeof(Shader)
        };
        static readonly Dictionary<string, List<Object>> cache = new Dictionary<string, List<Object>>();
        static readonly Dictionary<string, Type> scriptTypes = new Dictionary<string, Type>();
        static string folder;

        /// <summary>001_BraneviaPepe/Resources (see <see cref="Application.dataPath"/>), or null when it does not exist.</summary>
        internal static string Folder
        {
            get
            {
                if (folder != null) return folder;
                string candidate = Path.Combine(Application.dataPath, "Resources");
                return Directory.Exists(candidate) ? folder = candidate : null;
            }
        }

        static string FindFile(string path, bool textOnlyJson)
        {
            if (Folder == null || string.IsNullOrEmpty(path)) return null;
            string basePath = Path.Combine(Folder, path.Replace('\\', '/'));
            foreach (string ext in TextExtensions)
            {
                if (textOnlyJson && ext != ".json") break;
                if (File.Exists(basePath + ext)) return basePath + ext;
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (!cache.TryGetValue(path ?? "", out List<Object> loaded)) cache[path ?? ""] = loaded = new List<Object>();
            loaded.RemoveAll(o => !o);
            foreach (Object o in loaded)
                if (systemTypeInstance.IsInstanceOfType(o)) return o;
            Object asset = LoadNew(path, systemTypeInstance);
            if (asset != null) loaded.Add(asset);
            return asset;
        }

        static Object LoadNew(string path, Type type)
        {
            string name = Path.GetFileName(path);
            bool isText = typeof(TextAsset).IsAssignableFrom(type);
            string file = FindFile(path, !isText && type != typeof(Object));
            if (file != null)
            {
                if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract) return FromJsonFile(file, type, name);
                if (type == typeof(Object))
                {
                    Type script = file.EndsWith(".json") ? ScriptTypeOf(file, name) : null;
                    if (script != null) return FromJsonFile(file, script, name);
                }
                if (type == typeof(GameObject)) return Prefab(file, name);
                if (isText || type == typeof(Object)) return new TextAsset(File.ReadAllBytes(file)) { name = name };
            }
            foreach (Type art in ArtTypes)
                if (art.IsAssignableFrom(type) || type.IsAssignableFrom(art) && type != typeof(Object)) return Placeholder(type, name);
            return null;
        }

        static Object FromJsonFile(string file, Type type, string name)
        {
            string json = File.ReadAllText(file);
            ScriptableObject so = ScriptableObject.CreateInstance(type, o =>
            {
                JsonUtility.FromJsonOverwrite(json, o);
                ArtReferences(json, o);
            });
            so.name = name;
            return so;
        }

        /// <summary>A prefab that the code looks into: a blank object with just the components and the blank children that
        /// its file names ("m_Components": full type names, or objects of the type's name as "m_Script" and the values of
        /// its serialized fields; "m_Children": names, or objects of the child's name as "m_Name" and its own components and children).</summary>
        static Object Prefab(string file, string name) => Prefab(JObject.Parse(File.ReadAllText(file)), name, file);

        static GameObject Prefab(JObject json, string name, string file)
        {
            GameObject prefab = GameObject.CreateAsset(name);
            foreach (JToken component in (JArray)json["m_Components"] ?? new JArray())
            {
                string typeName = (string)(component is JObject values ? values["m_Script"] : component);
                Type type = null;
                foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies()) type = type ?? asm.GetType(typeName);
                Component added = prefab.AddComponent(type ?? throw new TypeLoadException("no component type " + typeName + " for the prefab " + file));
                if (component is JObject) JsonUtility.FromJsonOverwrite(component.ToString(), added);
            }
            foreach (JToken child in (JArray)json["m_Children"] ?? new JArray())
                (child is JObject own ? Prefab(own, (string)own["m_Name"], file) : GameObject.CreateAsset((string)child)).transform.SetParent(prefab.transform, false);
            return prefab;
        }

        /// <summary>An asset's reference to art is the art's path in its file (a string where the field holds art).</summary>
        static void ArtReferences(string json, object asset)
        {
            foreach (JProperty property in JObject.Parse(json).Properties())
            {
                FieldInfo field = asset.GetType().GetField(property.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (field != null && property.Value.Type == JTokenType.String && Array.Exists(ArtTypes, art => art.IsAssignableFrom(field.FieldType)))
                    field.SetValue(asset, Load((string)property.Value, field.FieldType));
            }
        }

        static Type ScriptTypeOf(string file, string name)
        {
            string typeName = null;
            try { typeName = (string)JObject.Parse(File.ReadAllText(file))["m_Script"]; }
            catch (JsonException) { }
            typeName = typeName ?? name.Replace(" ", "");
            if (scriptTypes.TryGetValue(typeName, out Type found)) return found;
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (Type t in types)
                    if (t != null && (t.Name == typeName || t.FullName == typeName) && typeof(ScriptableObject).IsAssignableFrom(t) && !t.IsAbstract)
                        found = t;
            }
            return scriptTypes[typeName] = found;
        }

        /// <summary>A blank object of an art type: an empty prefab, a 1x1 white sprite or texture, an empty clip...</summary>
        internal static Object Placeholder(Type type, string name)
        {
            Object o;
            if (type == typeof(GameObject) || type == typeof(Object)) o = GameObject.CreateAsset(name);
            else if (type == typeof(Sprite)) o = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            else if (type.IsAssignableFrom(typeof(Texture2D))) o = new Texture2D(1, 1);
            else if (type.IsAbstract) return null;
            else o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var list = new List<T>();
            foreach (Object o in LoadAll(path, typeof(T))) list.Add((T)o);
            return list.ToArray();
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var list = new List<Object>();
            if (Folder == null) return list.ToArray();
            string dir = Path.Combine(Folder, path ?? "");
            if (Directory.Exists(dir))
            {
                var files = new List<string>(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
                files.Sort(StringComparer.Ordinal);
                foreach (string f in files)
                {
                    if (Array.IndexOf(TextExtensions, Path.GetExtension(f)) < 0) continue;
                    string rel = Path.GetRelativePath(Folder, f);
                    rel = rel.Substring(0, rel.Length - Path.GetExtension(f).Length).Replace('\\', '/');
                    Object o = Load(rel, systemTypeInstance);
                    if (o != null && systemTypeInstance.IsInstanceOfType(o)) list.Add(o);
                }
            }
            else
            {
                Object o = FindFile(path, false) != null ? Load(path, systemTypeInstance) : null;
                if (o != null) list.Add(o);
            }
            return list.ToArray();
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var request = new ResourceRequest();
            EngineLoop.Post(() =>
            {
                request.asset = Load(path, type);
                request.Complete();
            });
            return request;
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Array.ConvertAll(FindObjectsOfTypeAll(typeof(T)), o => (T)o);

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            var list = new List<Object>(EngineLoop.LiveObjects(type, true));
            foreach (List<Object> loaded in cache.Values)
                foreach (Object o in loaded)
                    if (o && type.IsInstanceOfType(o) && !list.Contains(o)) list.Add(o);
            return list.ToArray();
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (List<Object> loaded in cache.Values) loaded.RemoveAll(o => ReferenceEquals(o, assetToUnload));
        }

        /// <summary>Assets in use stay loaded: here that is every one, so nothing is unloaded.</summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            EngineLoop.Post(op.Complete);
            return op;
        }

        internal static void ResetAll()
        {
            cache.Clear();
            folder = null;
        }
    }

    /// <summary>The engine's JSON: the public and [SerializeField] fields of [Serializable] types (no properties, no dictionaries,
    /// no references to engine objects), handed on to Newtonsoft.Json.</summary>
    public static class JsonUtility
    {
        sealed class FieldsResolver : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var props = new List<JsonProperty>();
                var seen = new HashSet<string>();
                var chain = new List<Type>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType) chain.Insert(0, t);
                foreach (Type t in chain)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || f.IsLiteral) continue;
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                        if (!ObjectCloner.IsSerializableType(f.FieldType, false) || !seen.Add(f.Name)) continue;
                        JsonProperty p = CreateProperty(f, memberSerialization);
                        p.Readable = p.Writable = true;
                        props.Add(p);
                    }
                return props;
            }

        }

        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor
        };

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Settings);
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            try
            {
                return JsonConvert.DeserializeObject(json, type, Settings);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            try
            {
                JsonConvert.PopulateObject(json, objectToOverwrite, Settings);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }
    }
}
