/*
 * A skill that also carries a condition. It is built either from full skill data or by copying
 * another toggle skill.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Battle.Skills.Condition;
using Branevia.Pepe.Battle.Skills.Trigger;

namespace Branevia.Pepe.Battle.Skills
{
    public class ToggleSkill : SkillImpl, IToggleSkill
    {
        public ToggleSkill(
            String id,
            String name,
            String icon,
            String animation,
            String prevUpgradeId,
            String nextUpgradeId,
            Int32 warmup,
            Int32 cooldown,
            ESkillType skillType,
            ICondition condition,
            IList<ITrigger> triggers
        )
        : base(id, name, icon, animation, prevUpgradeId, nextUpgradeId, warmup, cooldown, skillType, triggers)
        {
            Condition = condition;
        }

        /// <summary>
        /// Copies the base data through SkillImpl's copy constructor; the trigger list and the
        /// condition object are shared with the source, not duplicated.
        /// </summary>
        public ToggleSkill(IToggleSkill other)
        : base(other)
        {
            Condition = other.Condition;
        }

        public ICondition Condition { get; private set; }
    }
}
