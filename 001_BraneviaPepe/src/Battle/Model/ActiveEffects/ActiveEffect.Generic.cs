/*
 * Gives timed effects a typed wrapper that sends only the Apply and Remove events to a handler,
 * which receives the concrete effect type. The two-parameter class takes its own subclass as
 * TActiveEffect so that handlers are typed against that subclass. The one-parameter class is the
 * common case, where the effect is its own TActiveEffect. Every other event type falls through the
 * switch and is ignored.
 */
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Battle.Skills.Effect;

namespace Branevia.Pepe.Battle.Model.ActiveEffects
{
    /// <summary>
    /// Closes the self-referencing type parameter on itself, so a handler written for
    /// ActiveEffect&lt;TTimedEffect&gt; works without a subclass.
    /// </summary>
    public class ActiveEffect<TTimedEffect> : ActiveEffect<TTimedEffect, ActiveEffect<TTimedEffect>> where TTimedEffect : BaseTimedEffect
    {
        public ActiveEffect(IActiveEffectHandler<ActiveEffect<TTimedEffect>> handler, PrankTriggerContext triggerContext, TTimedEffect effect, int remainingTicks, PrankCharacter perpetrator, PrankCharacter target)
            : base(handler, triggerContext, effect, remainingTicks, perpetrator, target)
        {
        }
    }

    /// <summary>
    /// The constraint makes TActiveEffect a subclass of this class, so the casts in HandleEvent
    /// only succeed when the runtime object really is a TActiveEffect.
    /// </summary>
    public class ActiveEffect<TTimedEffect, TActiveEffect> : ActiveEffect
        where TTimedEffect : BaseTimedEffect
        where TActiveEffect : ActiveEffect<TTimedEffect, TActiveEffect>
    {
        private readonly IActiveEffectHandler<TActiveEffect> _handler;

        public ActiveEffect(IActiveEffectHandler<TActiveEffect> handler, PrankTriggerContext triggerContext, TTimedEffect effect, int remainingTicks, PrankCharacter perpetrator, PrankCharacter target) : base(triggerContext, effect, remainingTicks, perpetrator, target)
        {
            // Kept here as TTimedEffect as well as passed to the base, so handlers read the typed
            // effect without a cast.
            Effect = effect;
            _handler = handler;
        }

        public TTimedEffect Effect { get; private set; }

        /// <summary>
        /// Only Apply and Remove reach the handler; turn, tick and convert events are dropped here.
        /// </summary>
        public override void HandleEvent(PrankContext context, EActiveEffectEvent effectEvent)
        {
            switch (effectEvent)
            {
                case EActiveEffectEvent.Apply:
                    _handler.OnApply(context, (TActiveEffect)this);
                    break;
                case EActiveEffectEvent.Remove:
                    _handler.OnRemove(context, (TActiveEffect)this);
                    break;
            }
        }
    }
}
