/*
 * Wraps transport skin data as a game item of type Skin, keeping its name, id and maximum instance
 * count.
 */
using System;
using Pepe.Client.Services.Transport.Data.Game.Item.Skin;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    [Serializable]
    public class GISkin : GIBaseItem
    {
        public GISkin(TSkin obj)
            : base(obj.Id, obj.Name, obj.RequiredPlayerLevel, null)
        {
            Name = obj.Name;
            Id = obj.Id;
            MaximumInstances = obj.MaximumInstances;
        }

        public override GameItemType Type
        {
            get { return GameItemType.Skin; }
        }

        public int MaximumInstances { get; private set; }
    }
}
