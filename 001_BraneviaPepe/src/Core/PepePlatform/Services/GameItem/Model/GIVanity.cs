/*
 * Game item built from a vanity definition. It passes the id, name and required level to the base
 * with null as the last argument, always reports GameItemType.Vanity, and keeps the instance limit
 * and the related region list.
 */
using System;
using System.Collections.Generic;
using Pepe.Client.Services.Transport.Data.Game.Item.Placeable.Vanity;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    [Serializable]
    public class GIVanity : GIBaseItem
    {
        public GIVanity(TVanity obj)
            : base(obj.Id, obj.Name, obj.RequiredPlayerLevel, null)
        {
            Name = obj.Name;
            Id = obj.Id;
            MaximumInstances = obj.MaximumInstances;
            RelatedRegionList = obj.RelatedRegionList;
        }

        public override GameItemType Type
        {
            get { return GameItemType.Vanity; }
        }

        public int MaximumInstances { get; private set; }

        public IEnumerable<string> RelatedRegionList { get; private set; }
    }
}
