using Branevia.Pepe.Core.Audio.Response;

namespace Branevia.Pepe.Core.Audio.Handler
{
    public sealed class NotImplementedAudioMessageHandler : IAudioMessageHandler
    {
        /// <inheritdoc />
        /// <summary>
        /// Simple handler that does not implement anything since we just want to dispatch an event
        /// </summary>
        /// <param name="messageObj">input message object</param>
        /// <returns>An empty GenericAudioMessageResponse</returns>
        public IAudioMessageResponse HandleMessage(object messageObj)
        {
            // A null id makes IsValid false, so callers can tell there is no sound to schedule.
            return new GenericAudioMessageResponse(null, AudioSchedulerFlags.None, AudioSchedulerParameters.Default);
        }
    }
}
