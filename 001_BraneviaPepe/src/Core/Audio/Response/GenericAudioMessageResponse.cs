/*
 * Immutable carrier of an audio id with scheduler flags and parameters. IsValid is false for a
 * null or empty id, such as the one NotImplementedAudioMessageHandler returns.
 */
namespace Branevia.Pepe.Core.Audio.Response
{
    public class GenericAudioMessageResponse : IAudioMessageResponse
    {
        public GenericAudioMessageResponse(string audioId, AudioSchedulerFlags flags, AudioSchedulerParameters parameters)
        {
            AudioId = audioId;
            SchedulerFlags = flags;
            SchedulerParameters = parameters;
        }

        public string AudioId { get; private set; }

        public AudioSchedulerFlags SchedulerFlags { get; private set; }

        public AudioSchedulerParameters SchedulerParameters { get; private set; }


        public bool IsValid() { return string.IsNullOrEmpty(AudioId) == false; }
    }
}
