/*
 * Fixes the first TagConstraint argument to true, leaving only the tag as input.
 */
namespace Branevia.Pepe.Battle.Skills.Condition.Constraint.Character
{
    public class HasTagConstraint : TagConstraint
    {
        public HasTagConstraint(string tag) : base(true, tag)
        { }
    }
}
