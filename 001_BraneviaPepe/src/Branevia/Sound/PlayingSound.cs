using UnityEngine;

namespace Branevia.Sound
{
    /// <summary>
    /// One sound that DoctorAudio started: its source plays until its clip ends or it is stopped.
    /// </summary>
    public class PlayingSound
    {
        public PlayingSound(string soundGroup, AudioSource audioSource)
        {
            SoundGroup = soundGroup;
            AudioSource = audioSource;
        }

        public string SoundGroup { get; private set; }

        public AudioSource AudioSource { get; private set; }

        public bool IsPlaying { get { return AudioSource != null && AudioSource.isPlaying; } }

        public bool IsLooping { get { return AudioSource != null && AudioSource.loop; } }

        public void Stop()
        {
            if (AudioSource == null)
            {
                return;
            }

            AudioSource.Stop();
            Object.Destroy(AudioSource.gameObject);
            AudioSource = null;
        }
    }
}
