/*
 * Records the damage a damage-over-time effect dealt, with the skill power it used. ToString
 * prints the skill power as a percent.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Outcome
{
    public class DamageOverTimeOutcome : BaseEffectOutcome
    {
        public DamageOverTimeOutcome(IEffect effect, PrankCharacter perpetrator, PrankCharacter target, float skillPower, int totalDamage) : base(effect, perpetrator, target)
        {
            SkillPower = skillPower;
            TotalDamage = totalDamage;
        }

        public float SkillPower { get; private set; }

        /// <summary>
        /// Unlike the other properties this one has a public setter, so the total can be changed
        /// after the outcome is created.
        /// </summary>
        public int TotalDamage { get; set; }

        public override string ToString()
        {
            return string.Format("Damage Over Time {0}; SkillPower {1:#.##%}; Total Damage {2}", Target.UniqueId, SkillPower, TotalDamage);
        }
    }
}
