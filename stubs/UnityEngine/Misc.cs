// Stand-in for the Unity engine: the smaller holders (particles, gradients, asset bundles, the Android bridge, the on-screen keyboard, social, profiling, assertions).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum GradientMode
    {
        Blend = 0,
        Fixed = 1
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    /// <summary>Evaluated by blending between its keys (or holding them, in Fixed mode).</summary>
    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        public GradientMode mode;

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            if (colorKeys.Length > 0)
            {
                int i = 0;
                while (i < colorKeys.Length - 1 && colorKeys[i + 1].time < time) i++;
                if (time <= colorKeys[0].time || i == colorKeys.Length - 1) c = colorKeys[time <= colorKeys[0].time ? 0 : i].color;
                else if (mode == GradientMode.Fixed) c = colorKeys[i + 1].color;
                else c = Color.Lerp(colorKeys[i].color, colorKeys[i + 1].color,
                    Mathf.InverseLerp(colorKeys[i].time, colorKeys[i + 1].time, time));
            }
            float a = 1f;
            if (alphaKeys.Length > 0)
            {
                int i = 0;
                while (i < alphaKeys.Length - 1 && alphaKeys[i + 1].time < time) i++;
                if (time <= alphaKeys[0].time || i == alphaKeys.Length - 1) a = alphaKeys[time <= alphaKeys[0].time ? 0 : i].alpha;
                else if (mode == GradientMode.Fixed) a = alphaKeys[i + 1].alpha;
                else a = Mathf.Lerp(alphaKeys[i].alpha, alphaKeys[i + 1].alpha, Mathf.InverseLerp(alphaKeys[i].time, alphaKeys[i + 1].time, time));
            }
            c.a = a;
            return c;
        }
    }

    /// <summary>Keeps its settings; no particle is emitted or drawn.</summary>
    public sealed class ParticleSystem : Component
    {
        public struct MinMaxGradient
        {
            public Color color { get; set; }
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        /// <summary>A view on the settings of its particle system, as in the engine.</summary>
        public struct MainModule
        {
            readonly ParticleSystem owner;
            internal MainModule(ParticleSystem owner) { this.owner = owner; }
            public float duration => owner.duration;
            public float startLifetimeMultiplier { get => owner.startLifetimeMultiplier; set => owner.startLifetimeMultiplier = value; }
            public MinMaxGradient startColor { get => owner.startColor; set => owner.startColor = value; }
            public bool loop { get => owner.loop; set => owner.loop = value; }
        }

        float duration = 5f;
        float startLifetimeMultiplier = 5f;
        MinMaxGradient startColor = new MinMaxGradient(Color.white);
        bool loop = true;
        bool playing;

        public MainModule main => new MainModule(this);
        public bool isPlaying => playing;
        public float time { get; set; }

        public void Play() => playing = true;
        public void Play(bool withChildren) => playing = true;
        public void Stop() => playing = false;
        public void Stop(bool withChildren) => playing = false;
        public void Clear() { }
        /// <summary>
        /// Only the clock moves here; no particle state is simulated. In Unity, a call with just a
        /// time uses restart = true by default, so time ends at t. This overload instead adds t to
        /// the current time.
        /// </summary>
        public void Simulate(float t) => time += t;
        public void Simulate(float t, bool withChildren, bool restart) => time = restart ? t : time + t;
    }

    /// <summary>The engine's bundle format cannot be read here: a bundle file opens as a bundle of blank assets.</summary>
    public class AssetBundle : Object
    {
        AssetBundle() { }

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return new AssetBundle { name = Path.GetFileName(path) };
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var request = new AssetBundleCreateRequest();
            EngineLoop.Post(() =>
            {
                request.assetBundle = LoadFromFile(path);
                request.Complete();
            });
            return request;
        }

        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));

        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));

        /// <summary>
        /// Any name gives an object. Unity gives null for an asset the bundle does not hold. A name
        /// of AssetBundleManifest, or that type, gives a new empty manifest whatever type is asked
        /// for. Otherwise a placeholder named after the file name without its extension is
        /// returned.
        /// </summary>
        public Object LoadAsset(string name, Type type)
            => type == typeof(AssetBundleManifest) || name == "AssetBundleManifest" ? new AssetBundleManifest() : Resources.Placeholder(type, Path.GetFileNameWithoutExtension(name));

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object => LoadAssetAsync(name, typeof(T));

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            var request = new AssetBundleRequest();
            EngineLoop.Post(() =>
            {
                request.asset = LoadAsset(name, type);
                request.Complete();
            });
            return request;
        }

        /// <summary>
        /// This stub always returns an empty list, even though LoadAsset answers any name. Unity
        /// lists the assets the bundle holds.
        /// </summary>
        public string[] GetAllAssetNames() => new string[0];

        /// <summary>
        /// The argument is ignored and only the bundle itself is marked destroyed. In Unity,
        /// passing true also destroys the objects loaded from the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) => destroyed = true;
    }

    public sealed class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public sealed class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    /// <summary>A manifest read from no file: no bundle has dependencies or a hash.</summary>
    public sealed class AssetBundleManifest : Object
    {
        public string[] GetAllAssetBundles() => new string[0];
        public string[] GetAllDependencies(string assetBundleName) => new string[0];
    }

    /// <summary>This player has no Java VM: a class can be named, every call throws.</summary>
    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        protected Exception NoVm(string member) => new UnityException("No Java VM on this player: " + className + "." + member + " cannot be called.");

        public void Call(string methodName, params object[] args) => throw NoVm(methodName);
        public T Call<T>(string methodName, params object[] args) => throw NoVm(methodName);
        public void CallStatic(string methodName, params object[] args) => throw NoVm(methodName);
        public T CallStatic<T>(string methodName, params object[] args) => throw NoVm(methodName);
        public T Get<T>(string fieldName) => throw NoVm(fieldName);
        public T GetStatic<T>(string fieldName) => throw NoVm(fieldName);
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    /// <summary>There is no on-screen keyboard: one that is opened stays visible with its text until code closes it.</summary>
    public class TouchScreenKeyboard
    {
        public enum Status
        {
            Visible = 0,
            Done = 1,
            Canceled = 2
        }

        TouchScreenKeyboard(string text) { this.text = text; }

        public static TouchScreenKeyboard Open(string text) => new TouchScreenKeyboard(text);

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType) => new TouchScreenKeyboard(text);

        public string text { get; set; }
        public Status status { get; private set; } = Status.Visible;
        public bool active
        {
            get => status == Status.Visible;
            set { if (!value && status == Status.Visible) status = Status.Canceled; }
        }
    }

    /// <summary>Hands on to the active social platform; with none (the default), progress is not reported and no UI is shown.</summary>
    public static class Social
    {
        public static SocialPlatforms.ISocialPlatform Active { get; set; }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (Active != null) Active.ReportProgress(achievementID, progress, callback);
            else callback?.Invoke(false);
        }

        public static void ShowAchievementsUI() => Active?.ShowAchievementsUI();
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ShowAchievementsUI();
    }
}

namespace UnityEngine.U2D
{
    /// <summary>An atlas with no file. The game imports this namespace and calls none of its members.</summary>
    public class SpriteAtlas : Object
    {
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>The game imports this namespace and calls none of its members.</summary>
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1,
        TwoSided = 2,
        ShadowsOnly = 3
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static long GetMonoUsedSizeLong() => GC.GetTotalMemory(false);
        public static long GetMonoHeapSizeLong() => GC.GetGCMemoryInfo().HeapSizeBytes;
    }
}

namespace UnityEngine.Assertions
{
    /// <summary>The game imports this namespace and calls none of its members.</summary>
    public static class Assert
    {
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        NotInitialized = 1
    }

    /// <summary>The engine's analytics service is not running here: events are not sent.</summary>
    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData) => AnalyticsResult.NotInitialized;
    }
}
