namespace PusherClient
{
    /// <summary>
    /// The State of the Pusher connection.
    /// </summary>
    public enum ConnectionState
    {
        /// <summary>
        /// The Pusher connection is initialized (offline).
        /// </summary>
        Initialized,
        /// <summary>
        /// The Pusher connection is currently connecting.
        /// </summary>
        Connecting,
        /// <summary>
        /// The Pusher connection is currently connected.
        /// </summary>
        Connected,
        /// <summary>
        /// The Pusher connection failed to connect. And is sleeping, before the next connection attempt.
        /// </summary>
        Unavailable,
        /// <summary>
        /// The Pusher connection failed completely and no longer tries to reconnect.
        /// </summary>
        Failed,
        /// <summary>
        /// The pusher connection is in the process of being disconnected.
        /// </summary>
        Disconnected
    }
}
