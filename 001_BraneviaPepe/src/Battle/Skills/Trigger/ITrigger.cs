/*
 * Pairs a condition with the list of skill effects it governs, forming one trigger.
 */
using System.Collections.Generic;
using Branevia.Pepe.Battle.Skills.Condition;
using Branevia.Pepe.Battle.Skills.Effect;

namespace Branevia.Pepe.Battle.Skills.Trigger
{
    public interface ITrigger
    {
        ICondition Condition { get; }
        IList<BaseEffect> Effects { get; }
    }
}
