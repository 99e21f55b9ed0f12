using System;
using Pepe.Client.Services.Transport.Data.Game.Item.Skin;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    [Serializable]
    public class GISkin : GIBaseItem
    {
        /// <summary>
        /// Copies only the shared item fields from the transport skin.
        /// </summary>
        public GISkin(TSkin obj)
        {
            Name = obj.Name;
            Id = obj.Id;
            MaximumInstances = obj.MaximumInstances;
            RequiredPlayerLevel = obj.RequiredPlayerLevel;
        }

        public override GameItemType Type
        {
            get { return GameItemType.Skin; }
        }
    }
}
