/*
 * Orders a player's characters for the chosen sorting option with LINQ. Each option sorts by one
 * primary key and then breaks ties by further keys, mostly descending. The sort is deferred and
 * runs only when the result is enumerated. An option with no case returns null instead of a
 * sequence.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Core.PepePlatform.Facade;

namespace Branevia.Pepe.Business.UI.CharacterTazo
{
   public class CharacterSelectionFacade
    {
        public IEnumerable<CharacterDataInfo> Sort(BankFacade.ESortingOptions option, IEnumerable<CharacterDataInfo> characters)
        {
            switch (option)
            {
                case BankFacade.ESortingOptions.Power:
                    // Power comes from GetAttributes, which is called for each element during
                    // sorting; ties fall back to quality, rarity and then name, all descending.
                    return characters                
                    .OrderByDescending(i => i.GetAttributes().Power)
                    .ThenByDescending(i => i.PlayerItem.Quality)
                    .ThenByDescending(i => i.GameItem.Rarity)
                    .ThenByDescending(i => i.GameItem.Name);

                case BankFacade.ESortingOptions.Rank:
                    return characters
                    .OrderByDescending(i => i.PlayerItem.Quality)
                    .ThenByDescending(i => i.PlayerItem.Level)
                    .ThenByDescending(i => i.GameItem.Rarity)
                    .ThenByDescending(i => i.GameItem.Name);

                case BankFacade.ESortingOptions.LevelUp:
                    return characters
                    .OrderByDescending(i => i.PlayerItem.Level)
                    .ThenByDescending(i => i.PlayerItem.Quality)
                    .ThenByDescending(i => i.GameItem.Rarity)
                    .ThenByDescending(i => i.GameItem.Name);

                case BankFacade.ESortingOptions.TuneUp:
                    return characters
                    .OrderByDescending(i => i.PlayerItem.EvolutionLevel)
                    .ThenByDescending(i => i.PlayerItem.Quality)
                    .ThenByDescending(i => i.GameItem.Rarity)
                    .ThenByDescending(i => i.GameItem.Name);

                // Unlike the other options, rarity and name sort ascending here, while quality and
                // level stay descending.
                case BankFacade.ESortingOptions.Rarity:
                    return characters                  
                    .OrderBy(i => i.GameItem.Rarity)
                    .ThenByDescending(i => i.PlayerItem.Quality)
                    .ThenByDescending(i => i.PlayerItem.Level)
                    .ThenBy(i => i.GameItem.Name);
            }
            // Any other option value reaches this line, so callers receive null and must handle it
            // before enumerating.
            return null;
        }
    }
}
