/*
 * Raid game item carrying only the base id, name, required level and assets from its transport
 * record, with no data of its own.
 */
using System;

using Pepe.Client.Services.Transport.Data.Game.Item.Pvp.Component.Raid;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    [Serializable]
    public class GIRaid : GIBaseItem
    {
        public GIRaid(TRaid obj) : base(obj.Id, obj.Name, obj.RequiredPlayerLevel, obj.AssetsMap) { }

        public override GameItemType Type
        {
            get { return GameItemType.Raid; }
        }
    }
}
