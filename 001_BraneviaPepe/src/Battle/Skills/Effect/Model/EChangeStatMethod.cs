/*
 * Ways to change a stat: flat, base multiplier or total multiplier.
 */
namespace Branevia.Pepe.Battle.Skills.Effect.Model
{
    public enum EChangeStatMethod
    {
        None,
        Flat,
        BaseMultiplier,
        TotalMultiplier
    }
}
