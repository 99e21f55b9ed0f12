/*
 * Fixes the first TagConstraint argument to false, leaving only the tag as input.
 */
namespace Branevia.Pepe.Battle.Skills.Condition.Constraint.Character
{
    public class DoesNotHaveTagConstraint : TagConstraint
    {
        public DoesNotHaveTagConstraint(string tag) : base(false, tag)
        { }
    }
}
