using UnityEngine;

namespace Branevia.Pepe.Core.Audio
{
    public struct AudioSchedulerParameters
    {
        /// <summary>
        /// Default gives priority 0, no delays, a zero position and no follow target.
        /// </summary>
        public static AudioSchedulerParameters Default { get { return default(AudioSchedulerParameters); } }

        /// <summary>
        /// The scheduler only compares this value; a higher number wins.
        /// </summary>
        public int     Priority;          // Audio with higher priority will interrupt the another one if it has the flag AudioSchedulerFlags.Interrupt

        public float   StartDelay;        // When this audio is queued, it will start after this amount of time

        /// <summary>
        /// Only honoured while the Repeat flag is set and neither Stop nor Cancel is present.
        /// </summary>
        public float   RepeatDelay;       // Audio will be queued again after this amount of time if AudioSchedulerFlags.Repeat flag is present

        public Vector3 Position;          // Audio position
        public Transform Follow;          // Transform
    }
}
