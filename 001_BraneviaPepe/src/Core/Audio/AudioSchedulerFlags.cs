/*
 * Bit flags for audio scheduler requests: the low four bits pick the request type and the next
 * four add queue behaviours. For example, Play | Repeat is 0x0018.
 */
using System;

namespace Branevia.Pepe.Core.Audio
{
    [Flags]
    public enum AudioSchedulerFlags
    {
        None        = 0x0000,
        
        // Request type        
        Stop        = 0x0001,
        Cancel      = 0x0002,
        Queue       = 0x0004,
        Play        = 0x0008,
        
        // Queue behaviours
        Repeat      = 0x0010,
        Interrupt   = 0x0020,
        Positional  = 0x0040,
        Follow      = 0x0080
    }
}
