/*
 * Handles an effect that makes its owner use another skill, looked up by id. Apply fetches the
 * skill from the data provider, queues it for the effect owner and reports a UseSkillOutcome. Miss
 * reports the same outcome wrapped in MissOutcome and queues nothing. Remove always throws.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.DataImport;
using Branevia.Pepe.Business.Gameplay.NewPrank.Exception;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Outcome;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Handler
{
    public class UseSkillEffectHandler : BaseEffectHandler<UseSkillEffect>
    {
        public UseSkillEffectHandler(UseSkillEffect effect, PrankCharacter effectOwner, PrankModel prankModel)
            : base(effect, effectOwner, prankModel)
        {
        }

        public override IEnumerable<IEffectOutcome> Miss(PrankCharacter target)
        {
            return new MissOutcome[]{ 
                new MissOutcome(new UseSkillOutcome(_effect,_effectOwner, target, _effect.SkillId))
            };
        } 

        public override IEnumerable<IEffectOutcome> Apply(PrankCharacter target)
        {
            // Looks the skill up by the effect's SkillId each time Apply runs.
            ISkill skill = PrankDataProviderFactory.GetFactory().GetSkillDataProvider().GetSkill(_effect.SkillId);
            
            // The skill is queued for the effect owner, not for the target; the target appears
            // only in the returned outcome.
            SkillHandler.QueueUseSkill(skill, _effectOwner);
            
            return new UseSkillOutcome[]{new UseSkillOutcome(_effect,_effectOwner, target, _effect.SkillId)};            
        }

        public override IEnumerable<IEffectOutcome> Remove(PrankCharacter target)
        {
			// Remove is not supported: every call throws PrankGameplayException.
			throw new PrankGameplayException("[UseSkillEffectHandler::Remove] UseSkillEffect cannot be removed!");
        }
    }
}
