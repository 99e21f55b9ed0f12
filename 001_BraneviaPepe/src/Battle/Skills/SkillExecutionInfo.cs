/*
 * Bundles a skill with its owner, the trigger condition evaluations and the starting outcomes for
 * one execution. Both sequences are copied into new lists at construction, so later changes to the
 * caller's collections do not reach this object; a null sequence throws ArgumentNullException.
 */
using System.Collections.Generic;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Condition;
using Branevia.Pepe.Battle.Skills.Effect;

namespace Branevia.Pepe.Battle.Skills
{
    internal class SkillExecutionInfo
    {
        public SkillExecutionInfo(ISkill skill, IEnumerable<ConditionEvaluation> triggerEvaluations, PrankCharacter owner, IEnumerable<BaseEffectOutcome> initialOutcomes)
        {
            Skill = skill;
            TriggerEvaluations = new List<ConditionEvaluation>(triggerEvaluations);
            Owner = owner;
            InitialOutcomes = new List<BaseEffectOutcome>(initialOutcomes);
        }

        public ISkill Skill { get; private set; }
        public List<ConditionEvaluation> TriggerEvaluations { get; private set; }
        public PrankCharacter Owner { get; private set; }
        public List<BaseEffectOutcome> InitialOutcomes { get; private set; }
    }
}
