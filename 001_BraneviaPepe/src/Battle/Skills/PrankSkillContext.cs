/*
 * A context that also records the skill it belongs to.
 */
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Skills
{
    public class PrankSkillContext : PrankContext
    {
        public PrankSkillContext(ISkill skill, PrankModel prankModel)
            : base(prankModel)
        {
            Skill = skill;
        }
            
        public ISkill Skill { get; private set; }
    }
}
