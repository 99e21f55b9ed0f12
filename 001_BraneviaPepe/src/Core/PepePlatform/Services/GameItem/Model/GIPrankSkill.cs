/*
 * Wraps transport prank skill data as a skill item and translates its power type into
 * PrankSkillPowerType.
 */
using System;
using Pepe.Client.Services.Transport.Data.Game.Item.Skill;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    [Serializable]
    public class GIPrankSkill : GISkill
    {
        public GIPrankSkill(TPrankSkill item)
            : base(item.Id, item.Name, item.RequiredPlayerLevel)
        {
            Id = item.Id;
            Name = item.Name;
            MaximumInstances = item.MaximumInstances;
            PowerType = GetPowerType(item.PowerType);
        }

        public PrankSkillPowerType PowerType { get; private set; }

        /// <summary>
        /// FiveStars, Binary and Incremental map by name; any other transport value yields Unknown
        /// instead of throwing, so unfamiliar power types still load.
        /// </summary>
        private static PrankSkillPowerType GetPowerType(TEPowerType ePowerType)
        {
            switch (ePowerType)
            {
                case TEPowerType.FiveStars:
                    return PrankSkillPowerType.FiveStars;
                case TEPowerType.Binary:
                    return PrankSkillPowerType.Binary;
                case TEPowerType.Incremental:
                    return PrankSkillPowerType.Incremental;
            }
            return PrankSkillPowerType.Unknown;
        }
    }
}
