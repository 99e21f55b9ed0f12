namespace LeanplumSDK.WebSocketSharp
{
  /// <summary>
  /// Indicates whether the WebSocket frame is the final fragment.
  /// </summary>
  internal enum Fin : byte
  {
    /// <summary>
    /// Equivalent to numeric value 0.
    /// Indicates that the WebSocket frame is not the final fragment.
    /// </summary>
    MORE,

    /// <summary>
    /// Equivalent to numeric value 1.
    /// Indicates that the WebSocket frame is the final fragment.
    /// </summary>
    FINAL
  }
}
