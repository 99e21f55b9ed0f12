namespace PusherClient
{
    /// <summary>
    /// The enum contains the definition of all types of Channels.
    /// </summary>
    public enum EChannelType
    {
        /// <summary>
        /// Public accessible channel.
        /// </summary>
        Public = 0,
        /// <summary>
        /// Private accessible channel.
        /// </summary>
        Private = 1,
        /// <summary>
        /// Presence channel which allows users to collaborate.
        /// </summary>
        Presence = 2
    }
}
