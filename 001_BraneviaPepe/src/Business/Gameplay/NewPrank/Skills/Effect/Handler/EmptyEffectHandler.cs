/*
 * Implements an effect handler that does nothing. Its miss, apply, remove, turn-start and turn-end
 * hooks each return an empty outcome sequence and leave the target untouched.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
using System.Collections.Generic;
using System.Linq;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Handler
{
    /// <summary>
    /// Derives from the non-generic base and accepts any IEffect, so it can be constructed for an
    /// effect of any type.
    /// </summary>
    public class EmptyEffectHandler : BaseEffectHandler
    {
        public EmptyEffectHandler(IEffect effect, PrankCharacter effectOwner, PrankModel prankModel) : base(effect, effectOwner, prankModel)
        {
        }

        public override IEnumerable<IEffectOutcome> Miss(PrankCharacter target)
        {
            return Enumerable.Empty<IEffectOutcome>();
        }

        public override IEnumerable<IEffectOutcome> Apply(PrankCharacter target)
        {
            return Enumerable.Empty<IEffectOutcome>();
        }

        public override IEnumerable<IEffectOutcome> Remove(PrankCharacter target)
        {
            return Enumerable.Empty<IEffectOutcome>();
        }

        public override IEnumerable<IEffectOutcome> ApplyOnTurnStart(PrankCharacter target)
        {
            return Enumerable.Empty<IEffectOutcome>();
        }

        public override IEnumerable<IEffectOutcome> ApplyOnTurnEnd(PrankCharacter target)
        {
            return Enumerable.Empty<IEffectOutcome>();
        }
    }
}
