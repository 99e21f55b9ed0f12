/*
 * Pooled scrolling list that shows CharacterSkillModel entries through
 * CharacterStatsSkillsItemViewModel items, with no added behaviour.
 */
using Branevia.Pepe.Business.UI.CharacterStats.Model;
using Branevia.Pepe.Common.MVVM.Bindings.PooledScroll;

namespace Branevia.Pepe.Business.UI.CharacterStats
{
    public class CharacterStatsSkillsScrollableBinding : PooledScrollableBinding<CharacterStatsSkillsItemViewModel, CharacterSkillModel>
    {
    }
}
