// Stand-in for the Unity engine: rendering objects (textures, sprites, materials, meshes, renderers, cameras). They keep the values set on them and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1
    }

    public enum TextureFormat
    {
        RGBA32 = 4,
        ARGB32 = 5
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    /// <summary>Pixels kept in memory; LoadImage keeps the encoded bytes (no decoder: the size stays as it was).</summary>
    public sealed class Texture2D : Texture
    {
        Color[] pixels;
        byte[] encoded;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height, textureFormat, mipChain) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
            pixels = new Color[Math.Max(0, width * height)];
        }

        public TextureFormat format { get; }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
        }

        public void Apply() { }

        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        /// <summary>Nothing is rendered: the pixels read are clear.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, Color.clear);
        }

        public bool LoadImage(byte[] data)
        {
            encoded = data;
            return data != null && data.Length > 0;
        }

        /// <summary>
        /// This gives back the bytes last passed to LoadImage, or an empty array, and never encodes
        /// the pixels, whereas Unity encodes the texture's current pixels as PNG.
        /// </summary>
        public byte[] EncodeToPNG() => encoded ?? new byte[0];
    }

    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data) => tex.LoadImage(data);
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Default = 7
    }

    public sealed class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }

        public static RenderTexture active { get; set; }

        public bool Create() => true;

        public void Release() { }
    }

    public sealed class Sprite : Object
    {
        Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        /// <summary>
        /// The bounds are always centred on the origin, whatever the pivot, whereas Unity shifts
        /// the bounds by the pivot.
        /// </summary>
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width, rect.height, 0) / pixelsPerUnit);
        public float pixelsPerUnit { get; private set; } = 100f;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
            => new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit };
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly Dictionary<int, float> globalFloats = new Dictionary<int, float>();

        Shader() { }

        /// <summary>
        /// This returns a new shader for any name, whereas Unity returns null when no shader has
        /// that name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };

        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
                return id;
            }
        }

        public static void SetGlobalFloat(string name, float value) => SetGlobalFloat(PropertyToID(name), value);

        public static void SetGlobalFloat(int nameID, float value) => globalFloats[nameID] = value;
    }

    /// <summary>Keeps the properties set on it.</summary>
    public class Material : Object
    {
        Dictionary<int, object> properties = new Dictionary<int, object>();

        internal override void Cloned() => properties = new Dictionary<int, object>(properties);

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            foreach (var p in source.properties) properties[p.Key] = p.Value;
            name = source.name;
        }

        Material() { }

        public Shader shader { get; set; }

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        public Texture mainTexture
        {
            get => GetTexture("_MainTex");
            set => SetTexture("_MainTex", value);
        }

        T Get<T>(int id) => properties.TryGetValue(id, out object v) && v is T t ? t : default;

        /// <summary>
        /// This is true only for properties already set on this material, whereas Unity checks
        /// whether the shader declares the property.
        /// </summary>
        public bool HasProperty(string name) => properties.ContainsKey(Shader.PropertyToID(name));
        public bool HasProperty(int nameID) => properties.ContainsKey(nameID);
        public void SetFloat(string name, float value) => properties[Shader.PropertyToID(name)] = value;
        public void SetFloat(int nameID, float value) => properties[nameID] = value;
        public float GetFloat(string name) => Get<float>(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => Get<float>(nameID);
        public void SetInt(string name, int value) => properties[Shader.PropertyToID(name)] = (float)value;
        public void SetInt(int nameID, int value) => properties[nameID] = (float)value;
        public int GetInt(string name) => (int)Get<float>(Shader.PropertyToID(name));
        public void SetColor(string name, Color value) => properties[Shader.PropertyToID(name)] = value;
        public void SetColor(int nameID, Color value) => properties[nameID] = value;
        public Color GetColor(string name) => properties.TryGetValue(Shader.PropertyToID(name), out object v) ? (Color)v : Color.white;
        public Color GetColor(int nameID) => properties.TryGetValue(nameID, out object v) ? (Color)v : Color.white;
        public void SetTexture(string name, Texture value) => properties[Shader.PropertyToID(name)] = value;
        public void SetTexture(int nameID, Texture value) => properties[nameID] = value;
        public Texture GetTexture(string name) => Get<Texture>(Shader.PropertyToID(name));
        public Texture GetTexture(int nameID) => Get<Texture>(nameID);
        public void SetTextureOffset(string name, Vector2 value) => properties[Shader.PropertyToID(name + "_ST.offset")] = value;
        public void EnableKeyword(string keyword) => properties[Shader.PropertyToID("keyword:" + keyword)] = true;
        public void DisableKeyword(string keyword) => properties.Remove(Shader.PropertyToID("keyword:" + keyword));
    }

    public sealed class MaterialPropertyBlock
    {
        readonly Dictionary<int, object> values = new Dictionary<int, object>();

        public void SetFloat(string name, float value) => values[Shader.PropertyToID(name)] = value;
        public void SetFloat(int nameID, float value) => values[nameID] = value;
        public float GetFloat(int nameID) => values.TryGetValue(nameID, out object v) ? (float)v : 0f;
        public void SetColor(string name, Color value) => values[Shader.PropertyToID(name)] = value;
        public void SetColor(int nameID, Color value) => values[nameID] = value;
        public void SetTexture(string name, Texture value) => values[Shader.PropertyToID(name)] = value;
        public void SetTexture(int nameID, Texture value) => values[nameID] = value;
        public void Clear() => values.Clear();

        internal void CopyTo(MaterialPropertyBlock other)
        {
            other.values.Clear();
            foreach (var p in values) other.values[p.Key] = p.Value;
        }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public int vertexCount => vertices.Length;
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Bounds bounds { get; set; }

        /// <summary>
        /// Normals and bounds are left as they were here, whereas Unity's Clear drops all vertex
        /// data.
        /// </summary>
        public void Clear()
        {
            vertices = new Vector3[0];
            triangles = new int[0];
            uv = new Vector2[0];
            colors = new Color[0];
        }
    }

    /// <summary>Nothing is drawn, so there is nothing to batch.</summary>
    public static class StaticBatchingUtility
    {
        public static void Combine(GameObject staticBatchRoot)
        {
        }
    }

    public class Renderer : Component
    {
        Material[] materialList = new Material[0];
        readonly MaterialPropertyBlock block = new MaterialPropertyBlock();

        public bool enabled { get; set; } = true;
        /// <summary>
        /// This is true whenever the renderer is enabled and its object is active, whereas Unity
        /// reports whether some camera actually sees it.
        /// </summary>
        public bool isVisible => enabled && gameObject != null && gameObject.activeInHierarchy;
        public int sortingOrder { get; set; }
        /// <summary>
        /// This always has zero size at the object's position, whereas Unity gives the world bounds
        /// of the drawn geometry.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.zero);

        public Material sharedMaterial
        {
            get => materialList.Length > 0 ? materialList[0] : null;
            set
            {
                materialList = new[] { value };
                ownMaterial = ownMaterials = false;
            }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])materialList.Clone();
            set
            {
                materialList = (Material[])value.Clone();
                ownMaterial = ownMaterials = false;
            }
        }

        /// <summary>As in the engine: reading it gives this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (materialList.Length == 0 || materialList[0] == null) return null;
                if (!ownMaterial) { materialList[0] = new Material(materialList[0]); ownMaterial = true; }
                return materialList[0];
            }
            set
            {
                materialList = new[] { value };
                ownMaterial = true;
            }
        }

        bool ownMaterial;

        /// <summary>As in the engine: reading them gives this renderer its own copies of the shared materials.</summary>
        public Material[] materials
        {
            get
            {
                if (!ownMaterials)
                {
                    for (int i = 0; i < materialList.Length; i++)
                        if (materialList[i] != null) materialList[i] = new Material(materialList[i]);
                    ownMaterials = ownMaterial = true;
                }
                return (Material[])materialList.Clone();
            }
            set
            {
                materialList = (Material[])value.Clone();
                ownMaterials = ownMaterial = true;
            }
        }

        bool ownMaterials;

        public void SetPropertyBlock(MaterialPropertyBlock properties) => properties.CopyTo(block);
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public void Clear() { }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }

        public Mesh mesh
        {
            get => sharedMesh ?? (sharedMesh = new Mesh());
            set => sharedMesh = value;
        }
    }

    public struct LayerMask
    {
        int m_Mask;

        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        static readonly string[] Builtin = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        static readonly List<string> UserLayers = new List<string>();

        /// <summary>A built-in layer, or one of the project's (user layers from 8 on): there are no project settings
        /// here, so each other name that the code asks for is a user layer of its own, the same one every time.</summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            int i = Array.IndexOf(Builtin, layerName);
            if (i >= 0) return i;
            lock (UserLayers)
            {
                if (!UserLayers.Contains(layerName) && UserLayers.Count < 24) UserLayers.Add(layerName);
                i = UserLayers.IndexOf(layerName);
            }
            return i < 0 ? -1 : 8 + i;
        }
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        Nothing = 4
    }

    public sealed class Camera : Behaviour
    {
        static readonly List<Camera> all = new List<Camera>();

        public Camera()
        {
            lock (all) all.Add(this);
        }

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                lock (all)
                {
                    all.RemoveAll(c => c.destroyed);
                    foreach (Camera c in all)
                        if (c.isActiveAndEnabled && c.tag == "MainCamera") return c;
                }
                return null;
            }
        }

        /// <summary>
        /// This is the same as main here, whereas Unity gives the camera that is rendering at that
        /// moment and null outside rendering.
        /// </summary>
        public static Camera current => main;

        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        /// <summary>
        /// This is worked out once from the screen size when the camera is made and does not follow
        /// later screen changes or the rect, whereas Unity recomputes it unless it is set.
        /// </summary>
        public float aspect { get; set; } = (float)Screen.width / Screen.height;
        public float depth { get; set; }
        public Color backgroundColor { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public RenderTexture targetTexture { get; set; }
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public RenderTexture activeTexture => targetTexture;
        Matrix4x4? customProjection;

        public Matrix4x4 projectionMatrix
        {
            get => customProjection ?? Projection();
            set => customProjection = value;
        }

        public void ResetProjectionMatrix() => customProjection = null;

        public void ResetWorldToCameraMatrix() { }

        /// <summary>
        /// Both sizes are the full screen, ignoring rect and targetTexture, so WorldToScreenPoint
        /// and ScreenPointToRay also ignore the viewport, whereas Unity uses the camera's pixel
        /// rect.
        /// </summary>
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        Matrix4x4 Projection()
        {
            var m = new Matrix4x4();
            if (orthographic)
            {
                m.m00 = 1f / (orthographicSize * aspect);
                m.m11 = 1f / orthographicSize;
                m.m22 = -2f / (farClipPlane - nearClipPlane);
                m.m23 = -(farClipPlane + nearClipPlane) / (farClipPlane - nearClipPlane);
                m.m33 = 1f;
            }
            else
            {
                float f = 1f / Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
                m.m00 = f / aspect;
                m.m11 = f;
                m.m22 = -(farClipPlane + nearClipPlane) / (farClipPlane - nearClipPlane);
                m.m23 = -2f * farClipPlane * nearClipPlane / (farClipPlane - nearClipPlane);
                m.m32 = -1f;
            }
            return m;
        }

        /// <summary>World to screen pixels (z: distance in front of the camera).</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 view = transform.InverseTransformPoint(position);
            view.z = -view.z;
            Vector3 clip = projectionMatrix.MultiplyPoint(view);
            return new Vector3((clip.x + 1f) / 2f * pixelWidth, (clip.y + 1f) / 2f * pixelHeight, -view.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 s = WorldToScreenPoint(position);
            return new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z);
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            float x = pos.x / pixelWidth * 2f - 1f, y = pos.y / pixelHeight * 2f - 1f;
            if (orthographic)
            {
                Vector3 origin = transform.TransformPoint(new Vector3(x * orthographicSize * aspect, y * orthographicSize, nearClipPlane));
                return new Ray(origin, transform.forward);
            }
            float t = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            Vector3 dir = transform.TransformDirection(new Vector3(x * t * aspect, y * t, 1f));
            // The perspective ray starts at the camera position, whereas Unity starts it on the
            // near clip plane.
            return new Ray(transform.position, dir);
        }

        public void Render() { }
    }

    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawFrustum(Vector3 center, float fov, float maxRange, float minRange, float aspect) { }
    }

    public static class GL
    {
        public static bool invertCulling { get; set; }
    }
}
