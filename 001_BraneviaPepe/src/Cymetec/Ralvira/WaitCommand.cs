using System;

namespace Cymetec.Ralvira
{
    /// <summary>Waits Timeout seconds before the next command.</summary>
    [Serializable]
    public class WaitCommand : RalviraCommand
    {
        public float Timeout;
    }
}
