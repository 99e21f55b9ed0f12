/*
 * Delegate that chooses the authentication schemes for each incoming HTTP listener request.
 */
namespace LeanplumSDK.WebSocketSharp.Net {
    internal delegate AuthenticationSchemes
    AuthenticationSchemeSelector (HttpListenerRequest httpRequest);
}
