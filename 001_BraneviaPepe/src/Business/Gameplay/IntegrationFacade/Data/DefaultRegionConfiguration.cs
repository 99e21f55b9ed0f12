using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data
{
    /// <summary>
    /// Regions chosen when a view opens without one: Collection is the region id the character
    /// collection starts filtered by, empty for every region (Resources
    /// data/DefaultRegionConfiguration).
    /// </summary>
    public class DefaultRegionConfiguration : ScriptableObject
    {
        public string Collection;
    }
}
