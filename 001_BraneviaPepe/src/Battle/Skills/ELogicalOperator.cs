/*
 * Logical And and Or for joining conditions, with None as default.
 */
namespace Branevia.Pepe.Battle.Skills
{
    public enum ELogicalOperator
    {
        None,
        And,
        Or
    }
}
