// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.

namespace Pepe.Client.Services.Common.Thrift.SharedGameData
{
    public enum ECharacterSetType
    {
        SET_NONE = 0,
    }
}
