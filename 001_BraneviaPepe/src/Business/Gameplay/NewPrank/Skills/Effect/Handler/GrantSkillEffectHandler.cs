using Branevia.Pepe.Business.Gameplay.NewPrank.DataImport;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Outcome;
using System;
using System.Collections.Generic;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Handler
{
    /// <summary>
    /// Provides a mechanism to Grant SKILLS effects.
    /// </summary>
    public class GrantSkillEffectHandler : BaseEffectHandler<GrantSkillEffect>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="effect">The effect reference.</param>
        /// <param name="effectOwner">The effect owner.</param>
        /// <param name="prankModel">The Prank Model reference.</param>
        public GrantSkillEffectHandler(GrantSkillEffect effect, PrankCharacter effectOwner, PrankModel prankModel) : base(effect, effectOwner, prankModel)
        {
        }

        /// <summary>
        /// Creates a missed outcome.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <returns>The enumerable of performed outcomes.</returns>
        public override IEnumerable<IEffectOutcome> Miss(PrankCharacter target)
        {
            return new[] { new MissOutcome(new GrantSkillOutcome(_effect, _effectOwner, target, _effect.SkillId)) };
        }

        /// <summary>
        /// Applies the effect and creates a result outcome.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <returns>The enumerable of performed outcomes.</returns>
        public override IEnumerable<IEffectOutcome> Apply(PrankCharacter target)
        {
            // An unknown skill id is treated as a no-op: nothing is granted and no outcome is
            // reported.
            var skill = PrankDataProviderFactory.GetFactory().GetSkillDataProvider().GetSkill(_effect.SkillId);
            if (skill == null)
            {
                return new IEffectOutcome[0];
            }

            // Invisible skills always go to the passive list, even when their type is OnTap. A
            // skill that is neither passive, invisible nor OnTap is not added anywhere, yet a
            // GrantSkillOutcome is still returned.
            if (skill.SkillType == ESkillType.Passive || skill.Invisible)
            {
                var passive = new PrankPassiveSkill(skill);
                target.PassiveSkills.Add(passive);

                // The passive is both stored on the character and registered with PassiveManager;
                // Remove undoes both, so the two steps must stay paired.
                PassiveManager.AddSkillToList(passive, target);
            }
            else if (skill.SkillType == ESkillType.OnTap)
            {
                var active = new PrankActiveSkill(skill);
                target.ActiveSkills.Add(active);
            }
            
            return new[] { new GrantSkillOutcome(_effect, _effectOwner, target, _effect.SkillId) };
        }

        /// <summary>
        /// Removes the effect and creates a removal outcome.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <returns>The enumerable of performed outcomes.</returns>
        public override IEnumerable<IEffectOutcome> Remove(PrankCharacter target)
        {
            // The id match ignores case, and only the first matching skill is removed, so granting
            // the same skill twice needs two removals.
            var passiveSkill = target.PassiveSkills.Find(x => string.Equals(x.Id, _effect.SkillId, StringComparison.OrdinalIgnoreCase));
            if (passiveSkill != null)
            {
                target.PassiveSkills.Remove(passiveSkill);
                PassiveManager.RemoveSkillFromList(passiveSkill, target);
            }

            // Passive and active lists are searched independently, so one removal can drop a skill
            // from both.
            var activeSkill = target.ActiveSkills.Find(x => string.Equals(x.Id, _effect.SkillId, StringComparison.OrdinalIgnoreCase));
            if (activeSkill != null)
            {
                target.ActiveSkills.Remove(activeSkill);
            }

            // If either passive or active were found pass the removal back
            return passiveSkill == null && activeSkill == null
                ? new IEffectOutcome[0]
                : new IEffectOutcome[] { new EffectEndedOutcome(new GrantSkillOutcome(_effect, _effectOwner, target, _effect.SkillId)) };
        }
    }
}
