using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Skills.Condition
{
    /// <summary>
    /// Evaluates a condition for a moment and a perpetrator.
    /// </summary>
    public interface ICondition
    {
        /// <summary>
        /// Tells whether this condition is valid in the current Prank context and for the given perpetrator.
        /// </summary>
        /// <param name="moment">The activation moment for the condition evaluation.</param>
        /// <param name="context">The Prank context in which the evaluation takes place.</param>
		/// <param name="perpetrator">The character whose Skill triggered the condition evaluation.</param>
        /// <returns>True if all individual conditions are valid. False, otherwise.</returns>
        ConditionEvaluation Evaluate(EActivationMoment moment, PrankContext context, PrankCharacter perpetrator);
    }
}
