/*
 * Wraps transport passive skill data as a skill item, translating the transport passive type into
 * PassiveSkillType through GetPassiveType.
 */
using System;
using Pepe.Client.Services.Transport.Data.Game.Item.Skill;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    [Serializable]
    public class GIPassiveSkill : GISkill
    {
        /// <summary>
        /// The item's Type stays Skill from the base class; the passive kind is held only in
        /// SkillType.
        /// </summary>
        public GIPassiveSkill(TPassiveSkill item)
            : base(item.Id, item.Name, item.RequiredPlayerLevel)
        {
            Id = item.Id;
            Name = item.Name;
            MaximumInstances = item.MaximumInstances;
            SkillType = GetPassiveType(item.Type);
        }

        public PassiveSkillType SkillType { get; private set; }

        /// <summary>
        /// Maps each of the five known transport values by name; any other value becomes Unknown
        /// rather than throwing, so unfamiliar transport types still load.
        /// </summary>
        private static PassiveSkillType GetPassiveType(TEPassiveType ePassiveType)
        {
            switch (ePassiveType)
            {
                case TEPassiveType.Rivalry:
                    return PassiveSkillType.Rivalry;
                case TEPassiveType.Regional:
                    return PassiveSkillType.Regional;
                case TEPassiveType.Friendship:
                    return PassiveSkillType.Friendship;
                case TEPassiveType.Trait:
                    return PassiveSkillType.Trait;
                case TEPassiveType.Comeback:
                    return PassiveSkillType.Comeback;
            }
            return PassiveSkillType.Unknown;
        }
    }
}
