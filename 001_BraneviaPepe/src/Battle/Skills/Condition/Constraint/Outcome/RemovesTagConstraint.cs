/*
 * Checks whether an effect outcome stripped a particular tag, comparing it case-insensitively
 * against LostTags and stopping at the first match. Outcomes that don't implement
 * IRemoveTagOutcome, or that lack the tag, return false with both targets null.
 */
namespace Branevia.Pepe.Battle.Skills.Condition.Constraint.Outcome
{
    using System;
    using Branevia.Pepe.Battle.Model;
    using Branevia.Pepe.Battle.Skills.Effect;
    using Branevia.Pepe.Battle.Skills.Effect.Outcome.Tag;

    public class RemovesTagConstraint : BaseOutcomeConstraint
    {
        private readonly string _tag;

        public RemovesTagConstraint(string tag)
        {
            _tag = tag;
        }

        protected override bool ValidateOutcome(BaseEffectOutcome outcome, out PrankCharacter xTarget,
            out PrankCharacter zTarget)
        {
            if (outcome is IRemoveTagOutcome removesTagOutcome)
            {
                for (int i = 0; i < removesTagOutcome.LostTags.Length; i++)
                {
                    if (string.Equals(_tag, removesTagOutcome.LostTags[i], StringComparison.OrdinalIgnoreCase))
                    {
                        // Here the perpetrator who removed the tag becomes x and the target who
                        // lost it becomes z, so the roles are swapped relative to
                        // ReceivesTagConstraint.
                        xTarget = outcome.Perpetrator;
                        zTarget = outcome.Target;
                        return true;
                    }
                }
            }

            xTarget = null;
            zTarget = null;
            return false;
        }
    }
}
