namespace LeanplumSDK.WebSocketSharp
{
  /// <summary>
  /// Indicates the type of a WebSocket frame.
  /// </summary>
  internal enum Opcode : byte
  {
    /// <summary>
    /// Wire opcode values; CLOSE, PING and PONG (8 and up) are control frames.
    /// </summary>
    CONT = 0,
    TEXT = 1,
    BINARY = 2,
    CLOSE = 8,
    PING = 9,
    PONG = 10
  }
}
