/*
 * Records a heal: Delta is the amount of health restored and HealthAfterEffect is the resulting
 * health. ToString logs only the target id and Delta.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Outcome
{
    public class HealOutcome : BaseEffectOutcome
    {
        public HealOutcome(IEffect effect, PrankCharacter perpetrator, PrankCharacter target, int delta, int healthAfterEffect) : base(effect, perpetrator, target)
        {
            Delta = delta;
            HealthAfterEffect = healthAfterEffect;
        }

        public int Delta { get; private set; }
        
        public int HealthAfterEffect { get; private set; }

        public override string ToString()
        {
            return string.Format("Heal: {0} - Amount: {1}", Target.UniqueId, Delta);
        }
    }
}
