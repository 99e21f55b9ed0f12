/*
 * Names the conditional target sets X and Z, with None first.
 */
namespace Branevia.Pepe.Battle.Skills.Condition.Builder
{
    public enum EConstraintTarget
    {
        None,
        X,
        Z
    }
}
