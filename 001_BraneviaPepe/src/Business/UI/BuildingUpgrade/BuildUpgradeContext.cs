/*
 * Holds the building id and originating UI state for the upgrade flow.
 */
namespace Branevia.Pepe.Business.UI.BuildingUpgrade
{
    public class BuildUpgradeContext
    {
        public string UIStateOrigin;
        public string BuildingId;
    }
}
