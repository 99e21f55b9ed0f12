namespace LeanplumSDK.WebSocketSharp
{
  /// <summary>
  /// Contains the values of the compression methods used to compress the payload data.
  /// </summary>
  internal enum CompressionMethod : byte
  {
    /// <summary>
    /// NONE is 0, the default for an unset field of this type.
    /// </summary>
    NONE = 0,
    DEFLATE = 1
  }
}
