// Stand-in for the Unity engine: animation (Animator, clips, curves, state machine behaviours). Parameters and states are kept; nothing is
// drawn. An animator plays its controller's first clip (its default state) from when it is active, and the clip of the state that a trigger,
// a bool turned true or Play starts (the clip named as the state), and raises the clip's events when it ends; the state's
// scripts are told as it starts and ends, and the state it leads to on exit time follows. Deactivated, it is back in its default state, as
// the engine's animator is.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorCullingMode
    {
        AlwaysAnimate = 0,
        CullCompletely = 2
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    /// <summary>Evaluated as cubic Hermite segments between its keys, clamped outside them.</summary>
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];

        public AnimationCurve() { }

        public AnimationCurve(params Keyframe[] keys) { this.keys = (Keyframe[])keys.Clone(); }

        public int length => keys.Length;

        public Keyframe this[int index] => keys[index];

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float tangent = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));

        public int AddKey(Keyframe key)
        {
            var list = new List<Keyframe>(keys) { key };
            list.Sort((a, b) => a.time.CompareTo(b.time));
            keys = list.ToArray();
            return list.IndexOf(key);
        }

        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            Keyframe last = keys[keys.Length - 1];
            if (time >= last.time) return last.value;
            for (int i = 0; i < keys.Length - 1; i++)
            {
                Keyframe a = keys[i], b = keys[i + 1];
                if (time > b.time) continue;
                float dt = b.time - a.time;
                if (dt <= 0f) return b.value;
                float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
                float m0 = a.outTangent * dt, m1 = b.inTangent * dt;
                return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * m0 + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * m1;
            }
            return last.value;
        }
    }

    public sealed class AnimationEvent
    {
        public AnimatorClipInfo animatorClipInfo { get; internal set; }
        public string functionName { get; set; }
        public float time { get; set; }
        public string stringParameter { get; set; }
        public int intParameter { get; set; }
    }

    public enum WrapMode
    {
        Default = 0,
        Loop = 2
    }

    public sealed class AnimationClip : Object
    {
        readonly List<AnimationEvent> animationEvents = new List<AnimationEvent>();

        public float length { get; set; }
        /// <summary>Loop: the clip starts again each time it ends (and raises its events each time).</summary>
        public WrapMode wrapMode { get; set; }
        public float frameRate { get; set; } = 60f;
        public bool legacy { get; set; }
        public AnimationEvent[] events
        {
            get => animationEvents.ToArray();
            set
            {
                animationEvents.Clear();
                animationEvents.AddRange(value);
            }
        }

        public void AddEvent(AnimationEvent evt) => animationEvents.Add(evt);

        readonly Dictionary<string, AnimationCurve> curves = new Dictionary<string, AnimationCurve>();

        /// <summary>Keeps the curve (its last key sets the clip's length); nothing plays it.</summary>
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            string key = relativePath + "/" + type?.FullName + "." + propertyName;
            if (curve == null) curves.Remove(key);
            else
            {
                curves[key] = curve;
                if (curve.length > 0) length = Math.Max(length, curve[curve.length - 1].time);
            }
        }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];

        /// <summary>The scripts on each state (named as its clip), which an animator calls as the state's clip starts and ends.</summary>
        public Dictionary<string, StateMachineBehaviour[]> stateBehaviours { get; } = new Dictionary<string, StateMachineBehaviour[]>();

        /// <summary>The state that each state (named as its clip) leads to once its clip has ended: its transition on exit time.</summary>
        public Dictionary<string, string> exitTransitions { get; } = new Dictionary<string, string>();
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        readonly Dictionary<AnimationClip, AnimationClip> overrides = new Dictionary<AnimationClip, AnimationClip>();

        public AnimatorOverrideController() { }

        public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public AnimationClip this[AnimationClip clip]
        {
            get => clip != null && overrides.TryGetValue(clip, out AnimationClip o) ? o : null;
            set { if (clip != null) overrides[clip] = value; }
        }

        public AnimationClip this[string name]
        {
            get
            {
                foreach (var pair in overrides)
                    if (pair.Key.name == name) return pair.Value;
                return null;
            }
            set
            {
                AnimationClip original = null;
                foreach (AnimationClip c in overrides.Keys)
                    if (c.name == name) original = c;
                if (original == null && runtimeAnimatorController != null)
                    foreach (AnimationClip c in runtimeAnimatorController.animationClips)
                        if (c != null && c.name == name) original = c;
                if (original != null) overrides[original] = value;
            }
        }

        public int overridesCount => overrides.Count;

        public void GetOverrides(List<KeyValuePair<AnimationClip, AnimationClip>> overridesList)
        {
            overridesList.Clear();
            overridesList.AddRange(overrides);
        }
    }

    public struct AnimatorStateInfo
    {
        internal int m_Name;
        internal float m_NormalizedTime;
        internal float m_Length;

        public int fullPathHash => m_Name;
        public float normalizedTime => m_NormalizedTime;
        public float length => m_Length;
        public float speed => 1f;
        public bool loop => false;
        public bool IsName(string name) => Animator.StringToHash(name) == m_Name;
    }

    public struct AnimatorClipInfo
    {
        internal AnimationClip m_Clip;
        public AnimationClip clip => m_Clip;
        public float weight => 1f;
    }

    /// <summary>
    /// Keeps its parameters, controller and the state last entered; no state machine runs. From when it is active and
    /// enabled it plays its controller's first clip (the default state's); a trigger, a bool turned true or Play that names a state whose clip
    /// the controller holds (a clip named as the state) plays that clip from its start. When the clip ends, the clip's
    /// events are sent to the animator's object, as the engine calls an animation event's function; the state's scripts
    /// (the controller's stateBehaviours of the clip's name) are told as the clip starts and as it ends, if it doesn't loop,
    /// and the state that the controller's exitTransitions name for it is played then.
    /// </summary>
    public class Animator : Behaviour
    {
        static readonly List<Animator> animators = new List<Animator>();
        readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        int state;
        float stateStart;
        float clipTime = -1f;
        AnimationClip stateClip;
        readonly List<int> turnedTrue = new List<int>();

        public Animator() => animators.Add(this);

        /// <summary>Advances the clip of every animator by a frame (the frame loop calls it after Update).</summary>
        internal static void AdvanceAll(float deltaTime)
        {
            animators.RemoveAll(a => a.destroyed);
            foreach (Animator animator in animators.ToArray()) animator.Advance(deltaTime);
        }

        void Advance(float deltaTime)
        {
            // The transitions of the bools turned true since the last update, taken as the engine does, at its update: the
            // last one whose bool is still true (a bool turned true and false again in one frame leads nowhere).
            int taken = turnedTrue.FindLastIndex(id => Get<bool>(id));
            if (taken >= 0) Enter(turnedTrue[taken]);
            turnedTrue.Clear();
            AnimationClip clip = stateClip ?? (runtimeAnimatorController != null && runtimeAnimatorController.animationClips.Length > 0 ? runtimeAnimatorController.animationClips[0] : null);
            if (clip == null || !isActiveAndEnabled)
            {
                clipTime = -1f;
                return;
            }

            // Starts this frame; a clip that doesn't loop stays at its end once there.
            if (clipTime < 0f)
            {
                clipTime = 0f;
                Notify(clip, true);
            }
            else if (clipTime <= clip.length)
            {
                clipTime += deltaTime * speed;
                if (clipTime < clip.length) return;
                foreach (AnimationEvent e in clip.events) gameObject.SendMessage(e.functionName, e.stringParameter, SendMessageOptions.DontRequireReceiver);
                clipTime = clip.wrapMode == WrapMode.Loop ? clipTime - clip.length : float.PositiveInfinity;
                if (clip.wrapMode == WrapMode.Loop) return;
                Notify(clip, false);
                if (isActiveAndEnabled && runtimeAnimatorController != null && runtimeAnimatorController.exitTransitions.TryGetValue(clip.name, out string next)) Play(next);
            }
        }

        /// <summary>The state's scripts told that it starts (enter) or that its clip, which doesn't loop, has ended (exit).</summary>
        void Notify(AnimationClip clip, bool enter)
        {
            if (runtimeAnimatorController == null || !runtimeAnimatorController.stateBehaviours.TryGetValue(clip.name, out StateMachineBehaviour[] behaviours)) return;
            var info = new AnimatorStateInfo { m_Name = StringToHash(clip.name), m_NormalizedTime = enter ? 0f : 1f, m_Length = clip.length };
            foreach (StateMachineBehaviour behaviour in behaviours)
            {
                if (enter) behaviour.OnStateEnter(this, info, 0);
                else behaviour.OnStateExit(this, info, 0);
            }
        }

        public static int StringToHash(string name)
        {
            unchecked
            {
                uint crc = 0xFFFFFFFF;
                foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
                {
                    crc ^= b;
                    for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
                return (int)~crc;
            }
        }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public AnimatorCullingMode cullingMode { get; set; }
        public bool isInitialized => isActiveAndEnabled && runtimeAnimatorController != null;

        T Get<T>(int id) => parameters.TryGetValue(id, out object v) && v is T t ? t : default;

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id)
        {
            parameters[id] = true;
            Enter(id);
        }

        /// <summary>The state of the hash plays its clip from its start, where the controller holds a clip of its name.</summary>
        void Enter(int stateNameHash)
        {
            AnimationClip clip = runtimeAnimatorController == null ? null : Array.Find(runtimeAnimatorController.animationClips, c => c != null && StringToHash(c.name) == stateNameHash);
            if (clip == null) return;
            state = stateNameHash;
            stateStart = Time.time;
            stateClip = clip;
            clipTime = -1f;
        }

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        /// <summary>A bool that turns true enters the state of its name at the next update, as the controller's transition on it does.</summary>
        public void SetBool(int id, bool value)
        {
            bool was = Get<bool>(id);
            parameters[id] = value;
            if (value && !was) turnedTrue.Add(id);
        }
        public bool GetBool(string name) => Get<bool>(StringToHash(name));
        public bool GetBool(int id) => Get<bool>(id);
        public void SetFloat(string name, float value) => parameters[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => parameters[id] = value;
        public float GetFloat(string name) => Get<float>(StringToHash(name));
        public float GetFloat(int id) => Get<float>(id);
        public void SetInteger(string name, int value) => parameters[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => parameters[id] = value;
        public int GetInteger(string name) => Get<int>(StringToHash(name));
        public int GetInteger(int id) => Get<int>(id);

        public void Play(string stateName) => Play(StringToHash(stateName), -1, 0f);
        public void Play(string stateName, int layer) => Play(StringToHash(stateName), layer, 0f);
        public void Play(string stateName, int layer, float normalizedTime) => Play(StringToHash(stateName), layer, normalizedTime);
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            state = stateNameHash;
            stateStart = Time.time;
            Enter(stateNameHash);
        }

        public void Rebind() => parameters.Clear();

        /// <summary>Its object deactivated, the animator is back in its default state, which plays once the object is active again.</summary>
        internal void ResetState()
        {
            stateClip = null;
            clipTime = -1f;
        }

        /// <summary>No state machine runs, so no state holds a behaviour.</summary>
        public T GetBehaviour<T>() where T : StateMachineBehaviour => null;

        public void Update(float deltaTime) { }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
            => new AnimatorStateInfo { m_Name = state, m_NormalizedTime = Time.time - stateStart, m_Length = 1f };

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) => new AnimatorClipInfo[0];

        public void GetCurrentAnimatorClipInfo(int layerIndex, List<AnimatorClipInfo> clips) => clips.Clear();
    }

    /// <summary>A script on an animator state (its controller's stateBehaviours): told as the state's clip starts and ends.</summary>
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
