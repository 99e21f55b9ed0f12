/*
 * Immutable data for an effect that makes its owner use another skill. UseSkillEffectHandler reads
 * SkillId from it to fetch that skill and queue it.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Model
{
    public class UseSkillEffect : IEffect
    {
        public UseSkillEffect(float chance, float power, ETargetType targetType, string skillId, int feedbackStep)
        {
            Chance = chance;
            Power = power;
            Target = targetType;
            FeedbackStep = feedbackStep;
            SkillId = skillId;
        }

        public float Chance { get; private set; }

        public float Power { get; private set; }

        public ETargetType Target { get; private set; }
        
        public int FeedbackStep { get; private set; }

        /// <summary>
        /// Passed unchanged to the skill data provider's GetSkill when the handler's Apply runs.
        /// </summary>
        public string SkillId { get; private set; }

        public override string ToString()
        {
            return string.Format("<i>Use skill effect:</i>\n - <b>Skill id: {0}\n - <b>Chance: {1}\n - <b>Power (nyi): {2}\n - <b>Target (nyi): {3}\n - <b>Feedback step (nyi): {4}\n", SkillId, Chance, Power, Target, FeedbackStep);
        }
    }
}
