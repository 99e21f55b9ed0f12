namespace LeanplumSDK.WebSocketSharp
{
  /// <summary>
  /// Contains the values of the state of the WebSocket connection.
  /// </summary>
  internal enum WebSocketState : ushort
  {
    /// <summary>
    /// Numbered in lifecycle order, from 0 for CONNECTING to 3 for CLOSED.
    /// </summary>
    CONNECTING = 0,
    OPEN = 1,
    CLOSING = 2,
    CLOSED = 3
  }
}
