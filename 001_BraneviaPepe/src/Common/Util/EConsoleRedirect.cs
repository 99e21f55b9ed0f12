using System;

namespace Branevia.Pepe.Common.Util
{
    /// <summary>
    /// Enum indicating which console methods should be redirected to the logger
    /// </summary>
    [Flags]
    public enum EConsoleRedirect
    {

        /// <summary>
        /// Flag values combine; Out | Error equals 3 and redirects both streams.
        /// </summary>
        None = (0),
        Out = (1 << 0),
        Error = (1 << 1)

    }
}
