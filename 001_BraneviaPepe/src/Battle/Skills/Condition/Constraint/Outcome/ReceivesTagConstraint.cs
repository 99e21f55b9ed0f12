/*
 * Checks whether an effect outcome gave a particular tag, comparing it case-insensitively against
 * the outcome's ReceivedTags and stopping at the first match. Outcomes that don't implement
 * IReceiveTagOutcome, or that lack the tag, fail and leave both targets null.
 */
namespace Branevia.Pepe.Battle.Skills.Condition.Constraint.Outcome
{
    using System;
    using Branevia.Pepe.Battle.Model;
    using Branevia.Pepe.Battle.Skills.Effect;
    using Branevia.Pepe.Battle.Skills.Effect.Outcome.Tag;

    public class ReceivesTagConstraint : BaseOutcomeConstraint
    {
        private readonly string _tag;

        public ReceivesTagConstraint(string tag)
        {
            _tag = tag;
        }

        protected override bool ValidateOutcome(BaseEffectOutcome outcome, out PrankCharacter xTarget,
            out PrankCharacter zTarget)
        {
            if (outcome is IReceiveTagOutcome receiveTagOutcome)
            {
                for (int i = 0; i < receiveTagOutcome.ReceivedTags.Length; i++)
                {
                    if (string.Equals(_tag, receiveTagOutcome.ReceivedTags[i], StringComparison.OrdinalIgnoreCase))
                    {
                        // On a match, the target that received the tag is reported as x and the
                        // perpetrator as z, the reverse of RemovesTagConstraint's assignment.
                        xTarget = outcome.Target;
                        zTarget = outcome.Perpetrator;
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
