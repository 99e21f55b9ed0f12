/*
 * Passes with a fixed probability using the model's random number generator. On success it reports
 * every character as both sets with one activation.
 */
using System.Collections.ObjectModel;
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Skills.Condition
{
    public class ChanceCondition : ICondition
    {
        private readonly float _chance;

        public ChanceCondition(float chance)
        {
            _chance = chance;
        }

        public ConditionEvaluation Evaluate(EActivationMoment moment, PrankContext context, PrankCharacter perpetrator)
        {
            ReadOnlyCollection<PrankCharacter> characters = context.PrankModel.AllCharacters;
            float randomChance = context.PrankModel.RandomNumberGenerator.GetRandomFloat();

            // A chance of 1 or more passes whatever the roll. A chance of 0.25 passes on a roll of
            // 0.1 and fails on 0.3.
            bool pass = _chance >= 1.0f || randomChance < _chance;

            return pass
                ? new ConditionEvaluation(true, 1, false, characters, characters)
                : ConditionEvaluation.Failed;
        }
    }
}
