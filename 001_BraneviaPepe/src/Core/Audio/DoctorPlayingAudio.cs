/*
 * Wraps a PlayingSound from the sound library as IPlayingAudio. It forwards the state queries and
 * Stop, and sets pitch directly on the sound's AudioSource.
 */
namespace Branevia.Pepe.Core.Audio
{
    public class DoctorPlayingAudio : IPlayingAudio
    {
        protected Branevia.Sound.PlayingSound _playingSound;

        public DoctorPlayingAudio(Branevia.Sound.PlayingSound playingSound)
        {
            _playingSound = playingSound;
        }

        public bool IsPlaying { get { return _playingSound.IsPlaying; } }

        public bool IsLooping { get { return _playingSound.IsLooping; } }

        public void SetPitch(float pitchValue)
        {
            _playingSound.AudioSource.pitch = pitchValue;
        }

        public void Stop()
        {
            _playingSound.Stop();
        }
    }
}
