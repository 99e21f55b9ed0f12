/*
 * Accepts stat bonuses as a flat value, a total multiplier or a base multiplier.
 */
namespace Branevia.Pepe.Battle.Model.Stat
{
    public interface IApplyStatBonus
    {
        void AddFlatBonus(float flatValue);
        void AddTotalMultiplierBonus(float multiplier);
        void AddBaseMultiplierBonus(float baseMultiplier);
    }
}
