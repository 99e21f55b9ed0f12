using Branevia.Pepe.Battle.Skills;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Data
{
    /// <summary>
    /// A friendship or rivalry buff, with the skill it changes.
    /// </summary>
    public class PersonalityBuffData : BuffData
    {
        public EPersonalityBuffType PersonalityBuffType;
        public ISkill RelatedSkill;
    }
}
