/*
 * Reports a skill use: which skill, who used it, and the effect outcomes it produced.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Battle.Skills.Effect;

namespace Branevia.Pepe.Battle.Flow.Events
{
    public class CharacterSkillPrankFlowEvent : BasePrankFlowEvent
    {
        public ISkill UsedSkill;
        public PrankCharacter Source;

        public BaseEffectOutcome[] EffectOutcomes;        
    }
}
