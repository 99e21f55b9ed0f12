/*
 * Heal effect whose debug text names the caster as the basis. It adds only ToString to HealEffect,
 * so any difference in behavior lies with code that checks the type.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Model
{
    public class HealBasedOnCasterEffect : HealEffect
    {
        public HealBasedOnCasterEffect(ETargetType targetType, float power, float chance, ECharacterStat stat, int feedbackStep)
            : base(targetType, power, chance, stat, feedbackStep)
        {
        }

        public override string ToString()
        {
            return string.Format("* <i>Heal based on <b>caster</b>:</i>\n - <b>Power:</b> {0}\n - <b>Target:</b> {1}\n - <b>Chance:</b> {2}\n - <b>Stat:</b> {3}", Power, Target, Chance, Stat);
        }
    }
}
