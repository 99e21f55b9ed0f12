// Stand-in for the Unity engine: audio holders. Sources keep their clip, volume and play state; nothing is heard.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; set; }
    }

    public sealed class AudioSource : Behaviour
    {
        float startedAt = -1f;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        /// <summary>Playing from Play until the clip's length has passed (or Stop); a looping source plays until Stop.</summary>
        public bool isPlaying => startedAt >= 0f && (loop || clip == null || Time.time - startedAt < clip.length);

        public float time
        {
            get => startedAt < 0f ? 0f : Time.time - startedAt;
            set => startedAt = Time.time - value;
        }

        public void Play() => startedAt = Time.time;
        public void Stop() => startedAt = -1f;
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}

namespace UnityEngine.Audio
{
    /// <summary>Keeps its exposed parameters and snapshots; nothing is mixed.</summary>
    public class AudioMixer : Object
    {
        readonly System.Collections.Generic.Dictionary<string, float> parameters = new System.Collections.Generic.Dictionary<string, float>();
        readonly System.Collections.Generic.Dictionary<string, AudioMixerGroup> groups = new System.Collections.Generic.Dictionary<string, AudioMixerGroup>();
        readonly System.Collections.Generic.Dictionary<string, AudioMixerSnapshot> snapshots = new System.Collections.Generic.Dictionary<string, AudioMixerSnapshot>();

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        /// <summary>The mixer asset is a blank placeholder, so the group asked for is made on first use.</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            AudioMixerGroup group;
            if (!groups.TryGetValue(subPath, out group))
            {
                groups[subPath] = group = new AudioMixerGroup { name = subPath };
            }
            return new[] { group };
        }

        public AudioMixerSnapshot FindSnapshot(string name)
        {
            AudioMixerSnapshot snapshot;
            if (!snapshots.TryGetValue(name, out snapshot))
            {
                snapshots[name] = snapshot = new AudioMixerSnapshot { name = name, audioMixer = this };
            }
            return snapshot;
        }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; internal set; }

        /// <summary>Nothing is mixed, so there is nothing to move towards.</summary>
        public void TransitionTo(float timeToReach)
        {
        }
    }
}
