using Branevia.Pepe.Business.Gameplay.NewPrank.Skills;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Model
{
    public class PrankActiveSkill : BasePrankSkill
    {
        public PrankActiveSkill(ISkill skill) : base(skill)
        {
            // The cooldown counts one extra because OnTurnStart reduces it by 1 at the start of
            // the owner's turn; a warmup of 0 becomes 1 and reaches 0 on the first turn.
            CurrentCooldown = Warmup + 1;
            HasWarmedUp = CurrentCooldown <= 1;
        }

        public int CurrentCooldown { get; private set; }
        public bool HasWarmedUp { get; private set; }

        public void StartCooldown()
        {
            // Same offset as the warmup: a cooldown of 2 leaves the skill unusable for the next
            // two turn starts.
            CurrentCooldown = Cooldown + 1;
        }

        public void ReduceCooldown(int amount)
        {
            CurrentCooldown = Mathf.Max(0, CurrentCooldown - amount);
            // Has the skill warmed up already if it never did.
            HasWarmedUp = HasWarmedUp || CurrentCooldown < 1;
        }

        /// <returns>True if skill is not in recharge/cooldown, false otherwise.</returns>
        public bool IsNotInCooldown()
        {
            return CurrentCooldown <= 0;
        }
    }
}
