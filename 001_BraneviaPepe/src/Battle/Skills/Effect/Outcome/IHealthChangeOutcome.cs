/*
 * Reports a health change on a target as before and after values, both absolute and as
 * percentages, plus a feedback step.
 */
using Branevia.Pepe.Battle.Model;


namespace Branevia.Pepe.Battle.Skills.Effect.Outcome
{
    public interface IHealthChangeOutcome
    {
        PrankCharacter Target { get; }
        int PreviousHealth { get; }
        int CurrentHealth { get; }
        float PreviousHealthPercent { get; }
        float CurrentHealthPercent { get; }
        int FeedbackStep { get; }

    }
}
