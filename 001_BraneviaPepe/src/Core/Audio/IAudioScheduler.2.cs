namespace Branevia.Pepe.Core.Audio
{
    /// <summary>
    /// Adds a general Play that takes explicit flags and parameters.
    /// </summary>
    public interface IAudioScheduler : IAudioPlayerFacade
    {
        void Play(string audioId, AudioSchedulerFlags flags, AudioSchedulerParameters parameters);
    }
}
