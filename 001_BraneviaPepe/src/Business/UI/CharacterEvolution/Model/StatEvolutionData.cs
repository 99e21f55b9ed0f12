/*
 * Holds one stat and the positive bonus an evolution level adds to it.
 */
using Branevia.Pepe.Battle.Skills;

namespace Branevia.Pepe.Business.UI.CharacterEvolution.Model
{
    public class StatEvolutionData
    {
        public int Increment;
        public ECharacterStat Stat;
    }
}
