/*
 * Turns an untyped message object into an audio message response.
 */
using Branevia.Pepe.Core.Audio.Response;

namespace Branevia.Pepe.Core.Audio.Handler
{
    public interface IAudioMessageHandler
    {
        IAudioMessageResponse HandleMessage(object messageObj);
    }
}
