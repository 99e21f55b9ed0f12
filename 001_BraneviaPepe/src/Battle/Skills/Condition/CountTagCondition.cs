/*
 * Condition that passes when characters chosen by a target type carry a given tag, counting how
 * many times the tag appears across them. Candidates come from the prank model's target validator.
 * Those with at least one occurrence become the x targets, every character in the model becomes
 * the z targets, and the total becomes the repeat count.
 */
using System.Collections.Generic;
using Branevia.Pepe.Battle.Common;
using Branevia.Pepe.Battle.Flow.Validator;
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Skills.Condition
{
    public class CountTagCondition : ICondition
    {
        private readonly ETargetType _targetType;
        private readonly string _tag;

        public CountTagCondition(ETargetType targetType, string tag)
        {
            _targetType = targetType;
            _tag = tag;
        }

        public ConditionEvaluation Evaluate(EActivationMoment moment, PrankContext context, PrankCharacter perpetrator)
        {
            // This pooled list is disposed when the block ends, but the ConditionEvaluation
            // constructor copies it into its own list first, so the result keeps its targets.
            using (PooledList<PrankCharacter> pooledTargets = PooledList<PrankCharacter>.Get())
            {
                int tagCount = 0;

                using (PooledList<PrankCharacter> xTargets = PooledList<PrankCharacter>.Get())
                {
                    IPrankTargetValidator targetValidator = context.PrankModel.TargetValidator;
                    xTargets.AddRange(targetValidator.GetTargets(_targetType, perpetrator));

                    for (int i = 0; i < xTargets.Count; i++)
                    {
                        int count = xTargets[i].Tags.GetTagCount(_tag);
                        if (count > 0)
                        {
                            pooledTargets.Add(xTargets[i]);
                            // Example: candidates with 2, 3 and 0 occurrences give tagCount 5, two
                            // x targets and a repeat count of 5.
                            tagCount += count;
                        }
                    }
                }

                return tagCount > 0
                    ? new ConditionEvaluation(true, tagCount, false, pooledTargets, context.PrankModel.AllCharacters)
                    : ConditionEvaluation.Failed;
            }
        }
    }
}
