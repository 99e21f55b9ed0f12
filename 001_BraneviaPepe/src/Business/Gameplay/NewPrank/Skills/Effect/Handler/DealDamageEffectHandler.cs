/*
 * Effect handler that rolls a dodge, then computes damage from the owner's attack, the effect's
 * power and variance, the target's defense and the global defense and critical multipliers, and
 * subtracts it from the target's health. A hit yields a damage outcome (wrapped in CriticalOutcome
 * on a critical), then a heal outcome when lifesteal returns health, then a KnockoutOutcome when
 * health falls from above zero to zero or below.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.NewPrank.Exception;
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Outcome;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Outcome.Decorator;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Handler {
    public class DealDamageEffectHandler : BaseEffectHandler<DealDamageEffect> {
        private readonly float _defenseMultiplier;
        private readonly float _criticalMultiplier;

        public DealDamageEffectHandler(DealDamageEffect effect, PrankCharacter effectOwner, PrankModel prankModel)
            : base(effect, effectOwner, prankModel) {

            _defenseMultiplier = prankModel.GetGlobalVariableValue(DataImport.EGlobalPrankVariable.DefenseMultiplier);
            _criticalMultiplier = prankModel.GetGlobalVariableValue(DataImport.EGlobalPrankVariable.CriticalMultiplier);
        }

        /// <summary>
        /// Effects that hit all targets can't be dodged; every other cardinality can.
        /// </summary>
        private bool _canBeDodged => SkillSystemEnumerations.GetTargetTypeCardinality(_effect.Target) != ETargetCardinality.All;

        public override IEnumerable<IEffectOutcome> Miss(PrankCharacter target) {
            return new IEffectOutcome[] {
                new MissOutcome(new DamageOutcome(_effect, _effectOwner, target))
            };
        }

        public override IEnumerable<IEffectOutcome> Apply(PrankCharacter target) {
            var random = Random.value;
            var dodgeChance = target.Stats.DodgeChance.CurrentValue;
            // Random.value can return exactly 1, so the >= 1 test makes a dodge chance of 1 or
            // more a sure dodge, while a chance of 0 never dodges. Example: a chance of 0.25 and a
            // roll of 0.1 dodge.
            var shouldDodge = _canBeDodged && (dodgeChance >= 1f || random < dodgeChance);

            return shouldDodge
                ? HandleDodge(target)
                : HandleHit(target);
        }

        private IEnumerable<IEffectOutcome> HandleDodge(PrankCharacter target) {
            return new IEffectOutcome[] {
                new DodgeOutcome(new DamageOutcome(_effect, _effectOwner, target))
            };
        }

        private IEnumerable<IEffectOutcome> HandleHit(PrankCharacter target) {
            var attackBaseUnbuffed = _effectOwner.Stats.Attack.BaseValue;
            var attackUnbuffed = _effectOwner.Stats.Attack.CurrentValue;
            var defenseUnbuffed = target.Stats.Defense.CurrentValue;

            // Example: attack 200 and power 1.5 give 300; variance 0.1 lets rng range from 0.9 to
            // 1.1, and a roll of 1.05 gives 315. With base attack 150, defense 100 and defense
            // multiplier 2, CalculateDamage scales by min(1, 150/200) = 0.75 to 236.25, which
            // rounds to 236.
            var baseAttackPower = attackUnbuffed * _effect.Power;
            var rng = 1f + Random.Range(-_effect.Variance, _effect.Variance);
            var damage = baseAttackPower * rng;
            var dmg = Mathf.Max(0, CalculateDamage(damage, attackBaseUnbuffed, defenseUnbuffed, _defenseMultiplier));

            // The critical check multiplies the damage after the defense step and before rounding.
            var isCritical = _prankModel.GetCriticalValidator().IsCritical(_effect, _effectOwner, target);
            if(isCritical) {
                dmg *= _criticalMultiplier;
            }

            var clampedDamage = Mathf.RoundToInt(dmg);
            var oldHealth = target.Stats.Health.CurrentValue;
            target.Stats.Health.Damage(clampedDamage);
            var newHealth = target.Stats.Health.CurrentValue;

            // The outcome records the damage after variance but before defense (315 in the
            // example), next to the final rounded amount.
            IEffectOutcome dmgOutcome = new DamageOutcome(_effect, _effectOwner, target, clampedDamage,
                newHealth, attackBaseUnbuffed, attackUnbuffed, defenseUnbuffed, _effect.Power, damage);

            if(isCritical) {
                dmgOutcome = new CriticalOutcome(dmgOutcome);
            }

            // The knockout flag is set whenever health ends at zero or below, but wasKO is true
            // only when health drops from above zero, so hitting an already knocked-out target
            // adds no second KnockoutOutcome.
            if(target.Stats.Health.CurrentValue <= 0) {
                target.IsKnockedOut = true;
            }
            var wasKO = oldHealth > 0 && newHealth <= 0;

            var lifestealPercent = _effectOwner.Stats.LifestealPercent.CurrentValue;
            // Lifesteal is based on the rounded damage: 10% of 236 is 23.6, which rounds to 24
            // health for the owner; a result of zero skips both the heal and its outcome.
            var lifestealHealthObtained = Mathf.RoundToInt(lifestealPercent * clampedDamage);
            if(lifestealPercent > 0f && lifestealHealthObtained > 0) {
                _effectOwner.Stats.Health.Heal(lifestealHealthObtained);

                // Heal runs before this line, so current health already includes the heal amount.
                var newHealExpectation = _effectOwner.Stats.Health.CurrentValue;
                var lifesteal = new HealOutcome(_effect, _effectOwner, _effectOwner, lifestealHealthObtained, newHealExpectation);

                return wasKO ? new IEffectOutcome[] {
                    dmgOutcome,
                    lifesteal,
                    new KnockoutOutcome(_effect, _effectOwner, target) }
                    : new IEffectOutcome[] { dmgOutcome, lifesteal };
            }

            return wasKO ? new IEffectOutcome[] { dmgOutcome, new KnockoutOutcome(_effect, _effectOwner, target) }
                : new IEffectOutcome[] { dmgOutcome };
        }

        public override IEnumerable<IEffectOutcome> Remove(PrankCharacter target) {
            throw new PrankGameplayException(
                "[DealDamageEffectHandler::Remove] DealDamageEffect cannot be removed!");
        }

        private static float CalculateDamage(float baseAttackPower, float attackUnbuffed, float defense,
            float defenseMultiplier) {
            // Attack over scaled defense, capped at 1, so the defense step can lower damage but
            // never raise it.
            var multiplier = Mathf.Min(1f, attackUnbuffed / (defense * defenseMultiplier));
            return baseAttackPower * multiplier;
        }
    }
}
