/*
 * Holds the characters for one row of the pooled collection list; the list reference is kept as
 * passed, not copied.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;

namespace Branevia.Pepe.Business.UI.CharactersCollection
{
    public class CollectionRowContainerData
    {
        public CollectionRowContainerData(
            List<CharacterDataInfo> items)
        {
            Items  = items;
        }

        public List<CharacterDataInfo> Items { get; private set; }
    }
}
