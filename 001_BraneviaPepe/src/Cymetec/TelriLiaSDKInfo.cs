/*
 * A const version string whose value is compiled into each caller.
 */
namespace Cymetec
{
    public static class TelriLiaSDKInfo
    {
        public const string Version = "5.6.2";
    }
}
