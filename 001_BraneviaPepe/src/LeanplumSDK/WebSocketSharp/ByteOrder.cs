namespace LeanplumSDK.WebSocketSharp
{
  /// <summary>
  /// Contains the values that indicate whether the byte order is a Little-endian or Big-endian.
  /// </summary>
  internal enum ByteOrder : byte
  {
    /// <summary>
    /// Selects how multi-byte values are read or written; network order is BIG.
    /// </summary>
    LITTLE = 0,
    BIG = 1
  }
}
