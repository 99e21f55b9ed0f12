using UnityEngine;

namespace Branevia.Pepe.Business.UI.CharactersCollection
{
    /// <summary>
    /// The region each screen opens on, loaded from Resources/data/DefaultRegionConfiguration.
    /// Collection is the collection screen's region id; empty shows every region.
    /// </summary>
    public class DefaultRegionConfiguration : ScriptableObject
    {
        public string Collection;
    }
}
