/*
 * Loads assets from the engine's Resources folders. It keeps a count of live handles for each
 * asset path. A handle calls back into the loader when it is unloaded, and the asset is unloaded
 * when its path's count reaches zero. RegisterInstance ties a created object to the handle it came
 * from, so FreeInstance can release that handle when it destroys the object. Reset forgets all
 * counts and instances, and the bundle list is read from the online bundle content.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Branevia.Pepe.Common.FileManagement;
using Branevia.Pepe.Common.FileManagement.GameContent.Bundles;
using Branevia.Util;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Branevia.Pepe.Common.AssetBundleSystem.Variants
{
    /// <summary>
    /// The asset loader of the game: an asset path ("Assets/UI/Icons/Gem.png") names an asset of
    /// the engine's resources ("UI/Icons/Gem"), of the kind its extension tells. Loaded assets are
    /// shared by their handles and released with the last one; instances registered with a handle
    /// keep it until they are freed. Scenes load by name.
    /// </summary>
    public class AssetBundleLoaderV2 : IAssetLoader
    {
        /// <summary>
        /// The handle given to callers. Asset stays null until Fill runs, which for async loads is
        /// the next frame.
        /// </summary>
        private class AssetHandle : IAssetHandle
        {
            private readonly AssetBundleLoaderV2 _loader;
            private bool _unloaded;

            public AssetHandle(AssetBundleLoaderV2 loader, string assetPath)
            {
                _loader = loader;
                AssetPath = assetPath;
            }

            public Object Asset { get; set; }

            public string AssetPath { get; private set; }

            public void Unload()
            {
                // The flag makes Unload run only once, so a second call cannot take away a
                // reference that another handle holds.
                if (!_unloaded)
                {
                    _unloaded = true;
                    _loader.Release(this);
                }
            }
        }

        /// <summary>
        /// Keys compare without regard to case, so ".PNG" also matches. An extension not listed
        /// loads as a plain Object.
        /// </summary>
        private static readonly Dictionary<string, Type> _typesByExtension = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { ".prefab", typeof(GameObject) },
            { ".fbx", typeof(GameObject) },
            { ".png", typeof(Texture2D) },
            { ".jpg", typeof(Texture2D) },
            { ".psd", typeof(Texture2D) },
            { ".tga", typeof(Texture2D) },
            { ".mat", typeof(Material) },
            { ".anim", typeof(AnimationClip) },
            { ".controller", typeof(RuntimeAnimatorController) },
            { ".overridecontroller", typeof(RuntimeAnimatorController) },
            { ".wav", typeof(AudioClip) },
            { ".ogg", typeof(AudioClip) },
            { ".mp3", typeof(AudioClip) },
            { ".ttf", typeof(Font) },
            { ".otf", typeof(Font) },
            { ".shader", typeof(Shader) },
            { ".txt", typeof(TextAsset) },
            { ".json", typeof(TextAsset) },
            { ".bytes", typeof(TextAsset) }
        };

        /// <summary>
        /// The number of live handles for each asset path, compared without regard to case. A path
        /// is removed when its last handle is released.
        /// </summary>
        private readonly Dictionary<string, int> _references = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Each instance maps to one handle. Registering the same instance again replaces the
        /// handle without releasing the old one.
        /// </summary>
        private readonly Dictionary<Object, IAssetHandle> _instances = new Dictionary<Object, IAssetHandle>();

        public bool IsInitialized { get; private set; }

        /// <summary>
        /// The bundles that the bundle list names, as the tree of bundle names is made of them.
        /// </summary>
        public string[] Bundles
        {
            get
            {
                // Read afresh on every access. While there is no content yet, the list is empty.
                var content = PepeStaticContentManager.Instance.GetManager<OnlineBundleContentManager>().GetContent();
                return content != null ? content.BundleEntryList.Select(i => i.LocalPath).ToArray() : new string[0];
            }
        }

        public AssetBundleTreeNode BundleTree
        {
            // Rebuilt from Bundles on every read, so a caller that uses the tree repeatedly should
            // keep the result.
            get { return AssetBundleTree.CreateFrom(Bundles); }
        }

        public void Initialize()
        {
            IsInitialized = true;
        }

        public IAssetHandle LoadAsset(string assetPath, Action<IAssetHandle> callback, string assetBundleName = "")
        {
            // Synchronous: the asset is loaded and counted, and the callback runs before the
            // handle is returned.
            AssetHandle handle = Load(assetPath);
            if (callback != null)
            {
                callback(handle);
            }

            return handle;
        }

        public IAssetHandle LoadAssetAsync(string assetPath, Action<IAssetHandle> callback, string assetBundleName = "")
        {
            AssetHandle handle = new AssetHandle(this, assetPath);
            // Loading and counting happen next frame. Until then the returned handle's Asset is
            // null, so callers should wait for the callback.
            EventProxy.InvokeNextFrame(() =>
            {
                Fill(handle);
                if (callback != null)
                {
                    callback(handle);
                }
            });
            return handle;
        }

        public void LoadSceneAsync(string sceneName, LoadSceneMode mode, string sceneBundleName = "", Action onLoadCompleted = null)
        {
            // Runs as a coroutine on EventProxy, and onLoadCompleted is called once the scene has
            // finished loading.
            EventProxy.StartCoroutine(LoadScene(sceneName, mode, onLoadCompleted));
        }

        public void RegisterInstance(IAssetHandle assetHandle, Object instance)
        {
            if (instance != null)
            {
                _instances[instance] = assetHandle;
            }
        }

        /// <summary>
        /// Destroys the instance and releases the handle it was registered with.
        /// </summary>
        public void FreeInstance(Object instance)
        {
            if (instance == null)
            {
                return;
            }

            IAssetHandle handle;
            if (_instances.TryGetValue(instance, out handle))
            {
                _instances.Remove(instance);
                // The handle is unloaded once per registration, which drops one count for its
                // path.
                handle.Unload();
            }

            // An instance that was never registered is destroyed too, with no change to any count.
            Object.Destroy(instance);
        }

        public void FreeScene(string sceneName)
        {
            // The unload is started but not waited for.
            SceneManager.UnloadSceneAsync(sceneName);
        }

        public void Reset()
        {
            // Counts are forgotten without unloading any assets. A handle from before the reset
            // then finds no count on Unload and does nothing, unless its path has been loaded
            // again since.
            _references.Clear();
            _instances.Clear();
            IsInitialized = false;
        }

        private AssetHandle Load(string assetPath)
        {
            AssetHandle handle = new AssetHandle(this, assetPath);
            Fill(handle);
            return handle;
        }

        private void Fill(AssetHandle handle)
        {
            // A null path is treated as empty. An empty path has no extension, so it loads as
            // Object.
            string path = handle.AssetPath ?? string.Empty;
            Type type;
            if (!_typesByExtension.TryGetValue(Path.GetExtension(path), out type))
            {
                type = typeof(Object);
            }

            // A missing resource leaves Asset null, but the path is still counted, so its handle
            // must still be unloaded.
            handle.Asset = Resources.Load(ResourcePath(path), type);
            int count;
            // TryGetValue leaves count at 0 for a new path. Example: two loads of
            // "Assets/UI/Icons/Gem.png" give counts of 1 and then 2.
            _references.TryGetValue(path, out count);
            _references[path] = count + 1;
        }

        private void Release(AssetHandle handle)
        {
            string path = handle.AssetPath ?? string.Empty;
            int count;
            if (!_references.TryGetValue(path, out count))
            {
                return;
            }

            // Example: with a count of 2, the first Unload leaves 1 and keeps the asset, and the
            // second removes the entry below.
            if (count > 1)
            {
                _references[path] = count - 1;
                return;
            }

            _references.Remove(path);
            // Resources.UnloadAsset does not accept GameObjects, so prefabs and models stay
            // loaded. Other kinds are unloaded with their last handle.
            if (handle.Asset != null && !(handle.Asset is GameObject))
            {
                Resources.UnloadAsset(handle.Asset);
            }
        }

        /// <summary>
        /// "Assets/UI/Icons/Gem.png" -> "UI/Icons/Gem".
        /// </summary>
        private static string ResourcePath(string assetPath)
        {
            // Backslashes become forward slashes first, so paths written with either separator
            // match the prefix.
            string path = assetPath.Replace('\\', '/');
            if (path.StartsWith("Assets/", StringComparison.OrdinalIgnoreCase))
            {
                // The prefix is matched without regard to case but cut by its length, so
                // "assets/x.png" also becomes "x.png".
                path = path.Substring("Assets/".Length);
            }

            string extension = Path.GetExtension(path);
            // Only the last extension is cut: "a.b.txt" becomes "a.b".
            return string.IsNullOrEmpty(extension) ? path : path.Substring(0, path.Length - extension.Length);
        }

        private static IEnumerator LoadScene(string sceneName, LoadSceneMode mode, Action onLoadCompleted)
        {
            // Yielding the AsyncOperation waits until the scene has finished loading.
            yield return SceneManager.LoadSceneAsync(sceneName, mode);
            if (onLoadCompleted != null)
            {
                onLoadCompleted();
            }
        }
    }
}
