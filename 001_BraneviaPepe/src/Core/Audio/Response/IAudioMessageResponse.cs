/*
 * Result of handling an audio message: the audio id, the scheduler flags and parameters, and an
 * IsValid check.
 */
namespace Branevia.Pepe.Core.Audio.Response
{
    public interface IAudioMessageResponse
    {
        string AudioId { get; }
        
        AudioSchedulerFlags SchedulerFlags { get; }
        
        AudioSchedulerParameters SchedulerParameters { get; }

        bool IsValid();
    }
}
