/*
 * Heal effect whose debug text names the target as the basis. Like the caster variant it adds only
 * ToString, and this one also prints FeedbackStep.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Model
{
    public class HealBasedOnTargetEffect : HealEffect
    {
        public HealBasedOnTargetEffect(ETargetType targetType, float power, float chance, ECharacterStat stat, int feedbackStep)
            : base(targetType, power, chance, stat, feedbackStep)
        {
        }

        public override string ToString()
        {
            return string.Format("* <i>Heal based on <b>target</b>:</i>\n - <b>Power:</b> {0}\n - <b>Target:</b> {1}\n - <b>Chance:</b> {2}\n - <b>Stat:</b> {3}\n - <b>Feedback Time:</b> {4}", Power, Target, Chance, Stat, FeedbackStep);
        }
    }
}
