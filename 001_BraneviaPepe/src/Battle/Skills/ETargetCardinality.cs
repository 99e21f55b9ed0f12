/*
 * How many targets a selection covers: one, any, all or each; One is 0 and so the default.
 */
namespace Branevia.Pepe.Battle.Skills
{
    public enum ETargetCardinality
    {
        One,
        Any,
        All,
        Each
    }
}
