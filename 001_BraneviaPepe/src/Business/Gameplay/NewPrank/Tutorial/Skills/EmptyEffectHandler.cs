/*
 * Effect handler whose every override returns an empty sequence. Effects routed to it, which are
 * all types except the plain damage effect, produce no outcomes and change no state in the
 * tutorial.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Tutorial.Skills
{
    using System.Collections.Generic;
    using System.Linq;
    using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect;
    using Branevia.Pepe.Business.Gameplay.NewPrank.Model;

    public class EmptyEffectHandler : BaseEffectHandler
    {
        public EmptyEffectHandler(IEffect effect, PrankCharacter effectOwner, PrankModel prankModel)
            : base(effect, effectOwner, prankModel)
        {
        }

        /// <summary>
        /// The Miss, Apply, Remove and turn start and turn end hooks all yield nothing, so callers
        /// can enumerate them safely.
        /// </summary>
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
