namespace LeanplumSDK.SocketIOClient.Messages
{
    /// <summary>
    /// One socket.io message. Event only carries a name for Event-type messages, and Json is the
    /// deserialized form of MessageText. Read Json: JsonEncodedMessage is marked obsolete, so every
    /// use of it produces a compiler warning.
    /// </summary>
    internal interface IMessage
    {
        /// <summary>
        /// e.g. Message, Event, Heartbeat.
        /// </summary>
        SocketIOMessageTypes MessageType { get; }

        /// <summary>
        /// The data passed within the message.
        /// </summary>
        string RawMessage { get; }

        /// <summary>
        /// For 'Event' message types, this is the event name. E.g. 'Identify', 'Time'.
        /// </summary>
        string Event { get; }

        /// <summary>
        /// Not used by the client. Only for the server.
        /// </summary>
        int? AckId { get; }

        /// <summary>
        /// Not used by the client. Only for the server.
        /// </summary>
        string Endpoint { get; set; }

        /// <summary>
        /// The data payload sent by or to the server.
        /// </summary>
        string MessageText { get; }

        /// <summary>
        /// The data payload sent by or to the server, deserialized into an object.
        /// </summary>
        JsonEncodedEventMessage Json { get; }

        /// <summary>
        /// Deprecated. Use .Json
        /// </summary>
        [System.Obsolete(".JsonEncodedMessage has been deprecated. Please use .Json instead.")]
        JsonEncodedEventMessage JsonEncodedMessage { get; }

        /// <summary>
        /// This message encoded as a string.
        /// </summary>
        string Encoded { get; }
    }
}
