namespace LeanplumSDK.WebSocketSharp
{
  /// <summary>
  /// Indicates whether a reserved bit of a WebSocket frame is set.
  /// </summary>
  internal enum Rsv : byte
  {
    /// <summary>
    /// State of one reserved header bit; stays OFF unless an extension uses it.
    /// </summary>
    OFF = 0,
    ON = 1
  }
}
