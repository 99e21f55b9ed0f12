namespace LeanplumSDK.WebSocketSharp
{
  /// <summary>
  /// Contains the values of the logging level.
  /// </summary>
  internal enum LogLevel
  {
    /// <summary>
    /// Ordered by severity, so comparisons like level &gt;= WARN rely on these rising values.
    /// </summary>
    TRACE = 0,
    DEBUG = 1,
    INFO = 2,
    WARN = 3,
    ERROR = 4,
    FATAL = 5
  }
}
