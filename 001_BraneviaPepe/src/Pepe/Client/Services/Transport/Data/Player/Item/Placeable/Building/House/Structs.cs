// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Data.Player.Item.Placeable.Building.House
{
    /// <summary>
    /// Lists a player's houses with their coordinates and defines the request that moves a house.
    /// </summary>
    public class TListPlayerHouseResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TPlayerHouse> PlayerHouseList { get; set; }
    }

    public class TPlayerHouse : ThriftStruct
    {
        [ThriftField(1)] public string ClientData { get; set; }
        [ThriftField(2)] public int CoordX { get; set; }
        [ThriftField(3)] public int CoordZ { get; set; }
        [ThriftField(4)] public string Id { get; set; }
        [ThriftField(5)] public string ItemId { get; set; }
        [ThriftField(6)] public int Level { get; set; }
        [ThriftField(7)] public int Quantity { get; set; }
    }

    public class TUpdatePlayerHousePositionRequest : ThriftStruct
    {
        [ThriftField(1)] public int CoordX { get; set; }
        /// <summary>
        /// These field IDs do not line up with TPlayerHouse. CoordX is 1 here and 2 there, and this
        /// request adds CoordY as field 2, which the listed house has no field for.
        /// </summary>
        [ThriftField(2)] public int CoordY { get; set; }
        [ThriftField(3)] public int CoordZ { get; set; }
        [ThriftField(4)] public string HouseId { get; set; }
    }
}
