/*
 * Wraps a transport character group as a game item of type CharacterGroup, copying its name, id,
 * instance limit and member ids.
 */
using System;
using System.Collections.Generic;
using Pepe.Client.Services.Transport.Data.Game.Item.Character.Group;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    [Serializable]
    public class GICharacterGroup : GIBaseItem
    {
        public GICharacterGroup(TCharacterGroup obj)
            : base(obj.Id, obj.Name, obj.RequiredPlayerLevel, null)
        {
            Name = obj.Name;
            Id = obj.Id;
            MaximumInstances = obj.MaximumInstances;
            MemberIds = obj.MemberIds;
        }

        public override GameItemType Type
        {
            get { return GameItemType.CharacterGroup; }
        }

        public int MaximumInstances { get; private set; }

        public IEnumerable<string> MemberIds { get; private set; }
    }
}
