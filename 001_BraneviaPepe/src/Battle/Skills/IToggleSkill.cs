/*
 * A skill that also exposes an ICondition.
 */
using Branevia.Pepe.Battle.Skills.Condition;


namespace Branevia.Pepe.Battle.Skills
{
    public interface IToggleSkill : ISkill
    {
        ICondition Condition { get; }
    }
}
