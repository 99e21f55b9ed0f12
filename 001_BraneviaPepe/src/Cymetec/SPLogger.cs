using UnityEngine;

namespace Cymetec
{
    /// <summary>
    /// The platform SDK's log, tagged so its lines can be told from the game's.
    /// </summary>
    public static class SPLogger
    {
        private const string Tag = "[Cymetec] ";

        public static void Log(string message)
        {
            Debug.Log(Tag + message);
        }

        public static void LogWarning(string message)
        {
            Debug.LogWarning(Tag + message);
        }

        public static void LogError(string message)
        {
            Debug.LogError(Tag + message);
        }
    }
}
