// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Game.Item.Mission.Action;

namespace Pepe.Client.Services.Transport.Mission.V1.Action
{
    /// <summary>
    /// Request body naming one player character; its only field, PlayerCharacterId, goes on the
    /// wire under Thrift field id 1.
    /// </summary>
    public class TListDrawnActionsRequest : ThriftStruct
    {
        [ThriftField(1)] public string PlayerCharacterId { get; set; }
    }

    public class TListDrawnActionsResponse : ThriftStruct
    {
        /// <summary>
        /// Each entry is a TAction from the game data's Mission.Action namespace, so the list's
        /// element layout follows that struct.
        /// </summary>
        [ThriftField(1)] public List<TAction> ActionList { get; set; }
    }

    public class TStartActionRequest : ThriftStruct
    {
        /// <summary>
        /// Binary Thrift matches fields by id, not by name or order, so ActionId and
        /// PlayerCharacterId must keep ids 1 and 2 to be read correctly.
        /// </summary>
        [ThriftField(1)] public string ActionId { get; set; }
        [ThriftField(2)] public string PlayerCharacterId { get; set; }
    }
}
