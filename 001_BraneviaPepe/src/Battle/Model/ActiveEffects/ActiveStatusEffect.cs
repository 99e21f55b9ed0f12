/*
 * Wraps a status-effect unit as an active effect on a character and forwards its lifecycle events
 * to a status-effect handler. Apply and Convert both go to the handler's OnApply with the event
 * passed along, so the handler can tell the two apart. Remove, TurnStart and TurnEnd map to their
 * own handler calls, and any other event is ignored. A second constructor builds a copy that keeps
 * another instance's effect, remaining ticks and handler but takes a new trigger context,
 * perpetrator and target.
 */
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Battle.Skills.Effect.Handler.StatusEffect;
using Branevia.Pepe.Battle.Skills.Effect.Model;

namespace Branevia.Pepe.Battle.Model.ActiveEffects
{
    public class ActiveStatusEffect : ActiveEffect
    {
        private readonly IActiveStatusEffectHandler<ActiveStatusEffect> _handler;

        public ActiveStatusEffect(IActiveStatusEffectHandler<ActiveStatusEffect> handler, PrankTriggerContext triggerContext, StatusEffectUnit effect, int remainingTicks, PrankCharacter perpetrator, PrankCharacter target)
            : base(triggerContext, effect, remainingTicks, perpetrator, target)
        {
            Effect = effect;
            _handler = handler;
        }

        /// <summary>
        /// Copies the effect, remaining ticks and handler from other; the trigger context,
        /// perpetrator and target come from the arguments, so the copy can act between different
        /// characters.
        /// </summary>
        public ActiveStatusEffect(ActiveStatusEffect other, PrankTriggerContext triggerContext, PrankCharacter perpetrator, PrankCharacter target)
            : base(triggerContext, other.Effect, other.RemainingTicks, perpetrator, target)
        {
            Effect = other.Effect;
            _handler = other._handler;
        }

        public StatusEffectUnit Effect { get; private set; }

        public override void HandleEvent(PrankContext context, EActiveEffectEvent effectEvent)
        {
            switch (effectEvent)
            {
                // Convert shares the Apply path. The event value is forwarded so the handler can
                // treat a converted effect differently from a freshly applied one.
                case EActiveEffectEvent.Apply:
                case EActiveEffectEvent.Convert:
                    _handler.OnApply(context, this, effectEvent);
                    break;
                
                case EActiveEffectEvent.Remove:
                    _handler.OnRemove(context, this);
                    break;
                
                case EActiveEffectEvent.TurnStart:
                    _handler.OnTurnStart(context, this);
                    break;
                
                case EActiveEffectEvent.TurnEnd:
                    _handler.OnTurnEnd(context, this);
                    break;
            }
        }
    }
}
