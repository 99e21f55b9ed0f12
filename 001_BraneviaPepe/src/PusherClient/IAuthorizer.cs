namespace PusherClient
{
    /// <summary>
    /// Interface assists with Preforming custom authentication
    /// </summary>
    public interface IAuthorizer
    {
        /// <summary>
        /// Perform your custom authentication
        /// </summary>
        /// <param name="channelName">Channel being authenticated</param>
        /// <param name="socketId">SocketId being authenticated</param>
        string Authorize(string channelName, string socketId);
    }

    /// <summary>
    /// Asynchronous counterpart of IAuthorizer: the result is delivered through onAuthResponse
    /// rather than returned, so authorization can wait on a network round trip.
    /// </summary>
    public interface IAsyncAuthorizer
    {
        /// <summary>
        /// Perform your custom authentication
        /// </summary>
        /// <param name="channelName">Channel being authenticated</param>
        /// <param name="socketId">SocketId being authenticated</param>
        void Authorize(string channelName, string socketId, System.Action<string,string> onAuthResponse);
    }
}
