/*
 * Holds a version string as a compile-time constant.
 */
namespace Cymetec.Ralvira
{
    public static class Ralvira
    {
        public const string Version = "2.1.1";
    }
}
