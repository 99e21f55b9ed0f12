/*
 * Records one damage hit: the health lost, the health left, and the attack, defense, skill power
 * and varied attack values behind the hit. The short constructor builds a record with zero damage.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Outcome
{
    public class DamageOutcome : BaseEffectOutcome
    {
        public DamageOutcome(IEffect effect, PrankCharacter perpetrator, PrankCharacter target, int delta, int healthAfterEffect, float attackerBaseAttack, float attackerCurrentAttack, float defenderCurrentDefense, float skillPower, float variantAttackPower)
            : base(effect, perpetrator, target)
        {
            Delta = delta;
            HealthAfterEffect = healthAfterEffect;
            AttackerBaseAttack = attackerBaseAttack;
            AttackerCurrentAttack = attackerCurrentAttack;
            DefenderCurrentDefense = defenderCurrentDefense;
            SkillPower = skillPower;
            VariantAttackPower = variantAttackPower;
        }

        /// <summary>
        /// Zero-damage form: Delta and every calculation value are 0, and HealthAfterEffect is the
        /// target's current health. Target must therefore not be null here.
        /// </summary>
        public DamageOutcome(IEffect effect, PrankCharacter perpetrator, PrankCharacter target) : this(effect, perpetrator, target, 0, target.Stats.Health.CurrentValue, 0, 0, 0, 0, 0) {}

        public int Delta { get; private set; }
      
        public int HealthAfterEffect { get; private set; }
        
        public float AttackerBaseAttack { get; private set; }
      
        public float AttackerCurrentAttack { get; private set; }
       
        public float DefenderCurrentDefense { get; private set; }
       
        public float SkillPower { get; private set; }
       
        public float VariantAttackPower { get; private set; }

        /// <summary>
        /// SkillPower prints as a percent and VariantAttackPower with up to two decimals, so 1.5
        /// gives "150%" and 123.456 gives "123.46". Placeholders 5 and 6 follow the argument order,
        /// not the property order.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Damage: ({0}) -> ({1}); Attack (Base) {2} (Current) {3}; SkillPower {4:#.##%}; Attack with Variance {5:#.##}; Defense {6}; Total Damage {7}",
                                 Perpetrator.UniqueId, Target.UniqueId, AttackerBaseAttack, AttackerCurrentAttack,
                                 SkillPower, VariantAttackPower, DefenderCurrentDefense, Delta);
        }
    }
}
