/*
 * Immutable data for a timed effect that carries a skill id. It has no ToString override, so it
 * prints as its type name.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect.Model
{
    public class GrantSkillEffect : ITimedEffect
    {
        public GrantSkillEffect(int duration, float chance, ETargetType targetType, string skillId, int feedbackStep)
        {
            // There is no power parameter, so Power is always 0 for this effect.
            Power = 0;
            Duration = duration;
            Chance = chance;
            Target = targetType;
            FeedbackStep = feedbackStep;
            SkillId = skillId;
        }

        public int Duration { get; private set; }

        public float Chance { get; private set; }

        public float Power { get; private set; }

        public ETargetType Target { get; private set; }
        
        public int FeedbackStep { get; private set; }

        public string SkillId { get; private set; }        
    }
}
