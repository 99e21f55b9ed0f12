/*
 * Handles damage effects in the tutorial. It uses the scripted skill power instead of the effect's
 * formula. A hit reads the power for the current turn owner and selected skill and advances the
 * effect owner's tutorial turn. It then damages the target and returns a damage outcome, plus a
 * knockout outcome only when the hit took the target from above zero to zero or below. Removal is
 * not supported.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Tutorial.Skills
{
    using System.Collections.Generic;
    using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
    using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect;
    using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Model;
    using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Outcome;
    using Branevia.Pepe.Business.Gameplay.NewPrank.Exception;
    using Branevia.Pepe.Business.Gameplay.NewPrank.Tutorial;
    using Frictionless;

    public class TutorialDealDamageEffectHandler : BaseEffectHandler<DealDamageEffect>
    {
        private readonly TutorialBattleInfo _tutorialInfo;

        public TutorialDealDamageEffectHandler(DealDamageEffect effect, PrankCharacter effectOwner, PrankModel prankModel, TutorialBattleInfo tutorialInfo)
            : base(effect, effectOwner, prankModel)
        {
            _tutorialInfo = tutorialInfo;
        }

        public override IEnumerable<IEffectOutcome> Miss(PrankCharacter target)
        {
            // A miss reports a damage outcome with no amounts, wrapped as a miss.
            return new[] {new MissOutcome(new DamageOutcome(_effect, _effectOwner, target))};
        }

        public override IEnumerable<IEffectOutcome> Apply(PrankCharacter target)
        {
            return HandleHit(target);
        }

        private IEnumerable<IEffectOutcome> HandleHit(PrankCharacter target)
        {
            // Attack and defense are read only for the outcome record; they do not change the
            // damage.
            var baseAttack = _effectOwner.Stats.Attack.BaseValue;
            var attack = _effectOwner.Stats.Attack.CurrentValue;
            var defense = target.Stats.Defense.CurrentValue;

            var power = _tutorialInfo.GetSkillPower(_prankModel.TurnOwner, _prankModel.SelectedSkill);
            var finalPower = power;
            
            // The turn advances after power is read and before damage is applied.
            _tutorialInfo.IncrementTurn(_effectOwner);
            
            var previousHP = target.Stats.Health.CurrentValue;
            target.Stats.Health.Damage(finalPower);
            var currentHP = target.Stats.Health.CurrentValue;

            // The effect's own Power fills the last two fields while finalPower is the damage
            // actually dealt.
            IEffectOutcome damageOutcome = new DamageOutcome(_effect, _effectOwner, target, finalPower, currentHP, baseAttack, attack, defense, _effect.Power,
                _effect.Power);
            
            // Any target at zero or below is flagged, even one already at zero.
            if (target.Stats.Health.CurrentValue <= 0)
            {
                target.IsKnockedOut = true;
            }
            
            // Reports a knockout only on the hit that crosses zero. For example, 30 to -10 is a
            // knockout, but 0 to -20 is not.
            bool isKnockout = previousHP > 0 && !(currentHP > 0);

            return isKnockout ? 
                new[] { damageOutcome, new KnockoutOutcome(_effect, _effectOwner, target)} :
                new[] { damageOutcome };
        }

        public override IEnumerable<IEffectOutcome> Remove(PrankCharacter target)
        {
            // Damage is instant, so there is nothing to undo.
            throw new PrankGameplayException("[DealDamageEffectHandler::Remove] DealDamageEffect cannot be removed!");
        }
    }
}
