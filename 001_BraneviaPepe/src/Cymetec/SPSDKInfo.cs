/*
 * Holds a version string as a const, so its value is compiled into each caller.
 */
namespace Cymetec
{
    public static class SPSDKInfo
    {
        public const string version = "2.14.2";
    }
}
