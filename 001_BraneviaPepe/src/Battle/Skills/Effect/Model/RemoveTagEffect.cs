/*
 * Describes an instant effect that removes tags drawn from a list, up to a count.
 */
namespace Branevia.Pepe.Battle.Skills.Effect.Model
{
    public class RemoveTagEffect : BaseInstantEffect
    {
        public RemoveTagEffect(
            string[] tags,
            int count,
            float chance, ETargetType targetType, int feedbackStep)
            : base(chance, targetType, feedbackStep)
        {
            RemovableTags = tags;
            Count = count;
        }

        public string[] RemovableTags { get; private set; }
        public int Count { get; private set; }

    }
}
