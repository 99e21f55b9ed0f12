/*
 * Handle to a playing sound: query whether it is playing or looping, set its pitch, or stop it.
 */
namespace Branevia.Pepe.Core.Audio
{
    public interface IPlayingAudio
    {
        bool IsPlaying { get; }
        
        bool IsLooping { get; }

        void SetPitch(float pitchValue);
        
        void Stop();
    }
}
