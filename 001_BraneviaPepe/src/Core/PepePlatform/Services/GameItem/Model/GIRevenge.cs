/*
 * Wraps transport revenge data as a game item reporting the DEPRECATED_Revenge type, with its
 * name, id and instance limit copied over.
 */
using System;
using Pepe.Client.Services.Transport.Data.Game.Item.Pvp.Component.Revenge;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    [Serializable]
    public class GIRevenge : GIBaseItem
    {
        public GIRevenge(TRevenge obj)
            : base(obj.Id, obj.Name, obj.RequiredPlayerLevel, null)
        {
            Name = obj.Name;
            Id = obj.Id;
            MaximumInstances = obj.MaximumInstances;
        }

        public override GameItemType Type
        {
            get { return GameItemType.DEPRECATED_Revenge; }
        }

        public int MaximumInstances { get; private set; }
    }
}
