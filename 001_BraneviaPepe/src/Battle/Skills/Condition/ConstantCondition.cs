/*
 * Always returns the verdict given at construction, ignoring moment and perpetrator. On success it
 * reports all characters as both sets with a single activation.
 */
using System.Collections.ObjectModel;
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Skills.Condition
{
    public class ConstantCondition : ICondition
    {
        private readonly bool _pass;

        public ConstantCondition(bool pass)
        {
            _pass = pass;
        }

        public ConditionEvaluation Evaluate(EActivationMoment moment, PrankContext context, PrankCharacter perpetrator)
        {
            ReadOnlyCollection<PrankCharacter> characters = context.PrankModel.AllCharacters;

            // The third argument is false here, as in ChanceCondition, unlike the true passed by
            // built conditions.
            return _pass
                ? new ConditionEvaluation(true, 1, false, characters, characters)
                : ConditionEvaluation.Failed;
        }
    }
}
