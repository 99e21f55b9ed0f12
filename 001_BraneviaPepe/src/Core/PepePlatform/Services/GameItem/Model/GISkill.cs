using System;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    /// <summary>
    /// Base for skill kinds; subclasses keep the Skill item type.
    /// </summary>
    [Serializable]
    public class GISkill : GIBaseItem
    {
        public override GameItemType Type
        {
            get { return GameItemType.Skill; }
        }
    }
}
