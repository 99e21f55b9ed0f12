/*
 * Base for skill items: its constructor is protected, so only subclasses build it, and they set
 * MaximumInstances through the protected setter.
 */
using System;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    [Serializable]
    public class GISkill : GIBaseItem
    {
        protected GISkill(string id, string name, short requiredPlayerLevel)
            : base(id, name, requiredPlayerLevel, null)
        {
        }

        public int MaximumInstances { get; protected set; }

        public override GameItemType Type
        {
            get { return GameItemType.Skill; }
        }
    }
}
