/*
 * Abstract effect base with no duration, passing chance, target type and feedback step straight to
 * BaseEffect.
 */
namespace Branevia.Pepe.Battle.Skills.Effect
{
    public abstract class BaseInstantEffect : BaseEffect
    {
        protected BaseInstantEffect(float chance, ETargetType targetType, int feedbackStep)
            : base(chance, targetType, feedbackStep)
        {
        }
    }
}
