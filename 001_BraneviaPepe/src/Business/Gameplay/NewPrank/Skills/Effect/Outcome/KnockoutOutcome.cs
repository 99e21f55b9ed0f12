/*
 * Records that Target was knocked out by Perpetrator through the given effect. ToString includes
 * only the target id.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Outcome
{
    public class KnockoutOutcome : BaseEffectOutcome
    {
        public KnockoutOutcome(IEffect effect, PrankCharacter perpetrator, PrankCharacter target) : base(effect, perpetrator, target)
        {
        }

        public override string ToString()
        {
            return string.Format("KO: {0}", Target.UniqueId);
        }
    }
}
