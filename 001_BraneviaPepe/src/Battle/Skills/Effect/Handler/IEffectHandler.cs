/*
 * Non-generic handler that applies any BaseEffect for a perpetrator within a trigger context.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect;


namespace Branevia.Pepe.Battle.Skills.Effect.Handler
{
    public interface IEffectHandler
    {
        void Handle(PrankTriggerContext context, PrankCharacter perpetrator, BaseEffect effect);
    }
}
