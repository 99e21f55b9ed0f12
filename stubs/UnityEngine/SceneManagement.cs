// Stand-in for the Unity engine: UnityEngine.SceneManagement. Scenes are not written: the start registers what each scene name creates.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene : IEquatable<Scene>
    {
        internal int handle;

        internal Scene(int handle) { this.handle = handle; }

        public string name => SceneManager.Data(handle)?.name;
        /// <summary>
        /// Always Scenes/ plus the name plus .unity, where Unity gives the scene asset's path under
        /// Assets.
        /// </summary>
        public string path => SceneManager.Data(handle) == null ? null : "Scenes/" + name + ".unity";
        public bool isLoaded => SceneManager.Data(handle)?.loaded ?? false;

        public bool IsValid() => SceneManager.Data(handle) != null;

        public GameObject[] GetRootGameObjects()
        {
            var roots = new List<GameObject>();
            foreach (GameObject go in EngineLoop.RootObjects())
                if (go.rootScene.handle == handle) roots.Add(go);
            return roots.ToArray();
        }

        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            rootGameObjects.AddRange(GetRootGameObjects());
        }

        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public bool Equals(Scene other) => handle == other.handle;
        public override bool Equals(object other) => other is Scene s && Equals(s);
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        internal sealed class SceneData
        {
            public int handle;
            public string name;
            public int buildIndex;
            public bool loaded;
        }

        sealed class PendingLoad
        {
            public string name;
            public LoadSceneMode mode;
            public AsyncOperation operation;
        }

        const int DontDestroyOnLoadHandle = -1;
        static readonly List<string> registeredNames = new List<string>();
        static readonly Dictionary<string, Action> registered = new Dictionary<string, Action>();
        static readonly List<SceneData> scenes = new List<SceneData>();
        static readonly List<PendingLoad> pending = new List<PendingLoad>();
        static readonly SceneData dontDestroyOnLoad = new SceneData { handle = DontDestroyOnLoadHandle, name = "DontDestroyOnLoad", buildIndex = -1, loaded = true };
        static int nextHandle;
        static Scene active;
        static Scene? loading;

        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        static SceneManager() => ResetAll();

        /// <summary>
        /// The stand-in's own entry point (the engine has none such): what <see cref="LoadScene(string)"/> of
        /// <paramref name="sceneName"/> runs to create that scene's objects; objects created while it runs belong to that scene.
        /// The scene's build index is the order of registration. Registering a name again replaces its builder.
        /// </summary>
        public static void RegisterScene(string sceneName, Action build)
        {
            if (!registered.ContainsKey(sceneName)) registeredNames.Add(sceneName);
            registered[sceneName] = build;
        }

        internal static void ResetAll()
        {
            registered.Clear();
            registeredNames.Clear();
            scenes.Clear();
            pending.Clear();
            loading = null;
            var first = new SceneData { handle = ++nextHandle, name = "", buildIndex = -1, loaded = true };
            scenes.Add(first);
            active = new Scene(first.handle);
        }

        internal static SceneData Data(int handle)
        {
            if (handle == DontDestroyOnLoadHandle) return dontDestroyOnLoad;
            foreach (SceneData d in scenes)
                if (d.handle == handle) return d;
            return null;
        }

        internal static Scene DontDestroyOnLoadScene => new Scene(DontDestroyOnLoadHandle);

        /// <summary>The scene a new root object belongs to: the one being built, else the active one.</summary>
        internal static Scene SceneForNewObject() => loading ?? active;

        public static int sceneCount => scenes.Count;

        public static Scene GetActiveScene() => active;

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            active = scene;
            return true;
        }

        public static Scene GetSceneAt(int index) => new Scene(scenes[index].handle);

        public static Scene GetSceneByName(string name)
        {
            foreach (SceneData d in scenes)
                if (d.name == name) return new Scene(d.handle);
            return default;
        }

        static bool CanLoad(string sceneName)
        {
            if (sceneName != null && registered.ContainsKey(sceneName)) return true;
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return false;
        }

        /// <summary>Loads at the start of the next frame, as the engine does.</summary>
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (CanLoad(sceneName)) pending.Add(new PendingLoad { name = sceneName, mode = mode });
        }

        public static void LoadScene(int sceneBuildIndex) => LoadScene(NameOf(sceneBuildIndex), LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!CanLoad(sceneName)) return null;
            var op = new AsyncOperation();
            pending.Add(new PendingLoad { name = sceneName, mode = mode, operation = op });
            return op;
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(NameOf(sceneBuildIndex), LoadSceneMode.Single);

        static string NameOf(int buildIndex) => buildIndex >= 0 && buildIndex < registeredNames.Count ? registeredNames[buildIndex] : "#" + buildIndex;

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            SceneData d = Data(scene.handle);
            if (d == null || d == dontDestroyOnLoad || scenes.Count <= 1)
            {
                Debug.LogError("Unloading the last loaded scene or an invalid scene is not supported.");
                return null;
            }
            var op = new AsyncOperation();
            EngineLoop.Post(() =>
            {
                Unload(d);
                op.Complete();
            });
            return op;
        }

        static void Unload(SceneData d)
        {
            if (!scenes.Contains(d)) return;
            var scene = new Scene(d.handle);
            foreach (GameObject root in scene.GetRootGameObjects()) EngineLoop.DestroyNow(root);
            scenes.Remove(d);
            d.loaded = false;
            if (active == scene && scenes.Count > 0) SetActiveScene(new Scene(scenes[0].handle));
        }

        /// <summary>Runs the loads asked for (an async one waits while its allowSceneActivation is false).</summary>
        internal static void ProcessPendingLoads()
        {
            // A waiting async load reports 0.9 and any other load finishes in one step here, with
            // no rising progress between, where Unity loads over several frames as progress grows.
            foreach (PendingLoad p in pending.ToArray())
            {
                if (p.operation != null && !p.operation.allowSceneActivation)
                {
                    p.operation.progress = 0.9f;
                    continue;
                }
                pending.Remove(p);
                Load(p.name, p.mode);
                p.operation?.Complete();
            }
        }

        static void Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (SceneData old in scenes.ToArray()) Unload(old);
            var d = new SceneData { handle = ++nextHandle, name = sceneName, buildIndex = registeredNames.IndexOf(sceneName), loaded = true };
            scenes.Add(d);
            var scene = new Scene(d.handle);
            if (mode == LoadSceneMode.Single)
            {
                SetActiveScene(scene);
                Time.SceneLoaded();
            }
            loading = scene;
            try
            {
                registered[sceneName]();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                loading = null;
            }
            sceneLoaded?.Invoke(scene, mode);
        }
    }
}
