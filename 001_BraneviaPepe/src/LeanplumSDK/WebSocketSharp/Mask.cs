namespace LeanplumSDK.WebSocketSharp
{
  /// <summary>
  /// Indicates whether the payload data of a WebSocket frame is masked.
  /// </summary>
  internal enum Mask : byte
  {
    /// <summary>
    /// Values match the frame's single mask bit: 0 clear, 1 set.
    /// </summary>
    UNMASK = 0,
    MASK = 1
  }
}
