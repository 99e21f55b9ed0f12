/*
 * Message classes for building upgrade level-ups, where TargetLevel carries the new level.
 */
namespace Branevia.Pepe.Business.UI.BuildingUpgrade
{
    public class BuildingUpgradeEvents
    {
    }
    
    public class BuildingUpgradeLevelUpMessage
    {
        public int TargetLevel;
    }
    
    public class BuildingUpgradeLevelUpReadyMessage {}
}
