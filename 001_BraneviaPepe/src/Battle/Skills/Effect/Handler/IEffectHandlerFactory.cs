/*
 * Returns the handler that processes the given effect.
 */
namespace Branevia.Pepe.Battle.Skills.Effect.Handler
{
    public interface IEffectHandlerFactory
    {
        IEffectHandler GetEffectHandler(BaseEffect effect);
    }
}
