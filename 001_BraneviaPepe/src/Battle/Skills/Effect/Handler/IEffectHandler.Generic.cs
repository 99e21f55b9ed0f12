using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Skills.Effect.Handler
{
    /// <summary>
    /// Represents a handler to apply an effect in a battle.
    /// </summary>
    /// <typeparam name="TEffect">A type implementing <see cref="BaseEffect"/> to be handled by the implementor.</typeparam>
    public interface IEffectHandler<in TEffect> : IEffectHandler where TEffect : BaseEffect
    {
        /// <summary>
        /// Handles a specific effect during a battle.
        /// </summary>
        /// <param name="context">A reference to the Prank context containing all battle information.</param>
        /// <param name="perpetrator">The character who is going to receive the effect evaluation.</param>
        /// <param name="effect">The specific effect to evaluate.</param>
        void Handle(PrankTriggerContext context, PrankCharacter perpetrator, TEffect effect);
    }
}
