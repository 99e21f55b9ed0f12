/*
 * Matches an effect outcome that removed a given tag. ValidateOutcome accepts only outcomes
 * implementing ILoseTagOutcome whose LostTags include the stored tag. On a match it reports the
 * outcome's target and perpetrator as X and Z; otherwise both are null and the result is false.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills.Effect;
using Branevia.Pepe.Battle.Skills.Effect.Outcome.Tag;
using System;

namespace Branevia.Pepe.Battle.Skills.Condition.Constraint.Outcome
{
    public class LosesTagConstraint : BaseOutcomeConstraint
    {
        private readonly string _tag;

        public LosesTagConstraint(string tag)
        {
            _tag = tag;
        }

        protected override bool ValidateOutcome(BaseEffectOutcome outcome, out PrankCharacter xTarget, out PrankCharacter zTarget)
        {
            if (outcome is ILoseTagOutcome loseTagOutcome)
            {
                var tags = loseTagOutcome.LostTags;
                for (int i = 0; i < tags.Length; i++)
                {
                    // The comparison is ordinal and ignores case, so "Stunned" matches "stunned";
                    // the first match ends the scan.
                    if (string.Equals(_tag, tags[i], StringComparison.OrdinalIgnoreCase))
                    {
                        // X is the character that lost the tag, Z the one that caused it.
                        xTarget = outcome.Target;
                        zTarget = outcome.Perpetrator;
                        return true;
                    }
                }
            }

            // Out parameters must be assigned on every path, so a non-matching outcome yields
            // nulls.
            xTarget = null;
            zTarget = null;
            return false;
        }
    }
}
