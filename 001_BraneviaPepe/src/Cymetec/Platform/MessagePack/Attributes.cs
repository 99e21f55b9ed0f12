/*
 * Serialization layouts (Array 0, Map 1) and the ways nil can map onto members.
 */
using System;

namespace Cymetec.Platform.MessagePack
{
    public enum SerializationMethod
    {
        Array = 0,
        Map = 1
    }

    public enum NilImplication
    {
        MemberDefault = 0,
        Null = 1,
        Prohibit = 2,
    }
}
