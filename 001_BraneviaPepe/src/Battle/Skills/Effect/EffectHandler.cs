/*
 * Runs any effect by asking EffectHandlerFactory for the handler that matches it, then passing
 * that handler the trigger context, perpetrator and effect.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect.Handler;

namespace Branevia.Pepe.Battle.Skills.Effect
{
    internal class EffectHandler
    {
        public EffectHandler()
        {
        }

        public void RunEffect(BaseEffect effect, PrankTriggerContext triggerContext, PrankCharacter perpetrator)
        {
            IEffectHandler effectHandler = EffectHandlerFactory.GetEffectHandler(effect);
            effectHandler.Handle(triggerContext, perpetrator, effect);
        }
    }
}
