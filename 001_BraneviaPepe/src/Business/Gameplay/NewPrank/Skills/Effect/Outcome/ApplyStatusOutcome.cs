/*
 * Records that a status was put on a target, with how many stacks. The tag applicators always
 * report one stack.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Outcome
{
    public class ApplyStatusOutcome : BaseEffectOutcome
    {
        public ApplyStatusOutcome(IEffect effect, PrankCharacter perpetrator, PrankCharacter target, EStatusEffectType statusEffectType, int stacks)
            : base(effect, perpetrator, target)
        {
            StatusEffectType = statusEffectType;
            Stacks = stacks;
        }

        public EStatusEffectType StatusEffectType { get; private set; }

        public int Stacks { get; private set; }

        public override string ToString()
        {
            // Target is dereferenced here, so printing an outcome that has a null target throws.
            return string.Format("Apply status: {0} - Effect: {1} - Stacks: {2}", Target.UniqueId, StatusEffectType, Stacks);
        }
    }
}
