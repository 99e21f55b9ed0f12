/*
 * Checks a predicate over the indexes 0 to length-1 under a cardinality rule: with All every index
 * must pass, and with any other value at least one must. The generic and bool-list overloads route
 * list elements through the same index loop.
 */
using System;
using System.Collections.Generic;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills
{
    public static class CardinalityEvaluator
    {
        public static bool Evaluate(int length, ETargetCardinality cardinality,
            Predicate<int> evaluationPredicate)
        {
            int outParam;
            return Evaluate(length, cardinality, evaluationPredicate, out outParam);
        }

        public static bool Evaluate(int length, ETargetCardinality cardinality,
            Predicate<int> evaluationPredicate, out int resultCount)
        {
            // Starts true for All, so the AND can only lower it, and false otherwise, so the OR
            // can only raise it; with length 0, All gives true and every other cardinality gives
            // false.
            bool result = cardinality == ETargetCardinality.All;
            resultCount = 0;
            // No early exit: the predicate runs on every index, and resultCount counts every pass.
            for (int i = 0; i < length; ++i)
            {
                bool predicateResult = evaluationPredicate(i);
                if (predicateResult)
                {
                    resultCount++;
                }
                if (cardinality == ETargetCardinality.All)
                {
                    result &= predicateResult;
                }
                else
                {
                    result |= predicateResult;
                }
            }

            // A failed check reports 0 passes; for example, All over 3 items with 2 passing
            // returns false and 0, not 2.
            if (!result)
            {
                resultCount = 0;
            }

            return result;
        }

        public static bool Evaluate<T>(IList<T> values, ETargetCardinality cardinality, Predicate<T> evaluationPredicate)
        {
            return Evaluate(values.Count, cardinality, i => evaluationPredicate(values[i]));
        }

        public static bool Evaluate(IList<bool> values, ETargetCardinality cardinality)
        {
            return Evaluate(values, cardinality, value => value);
        }
    }
}
