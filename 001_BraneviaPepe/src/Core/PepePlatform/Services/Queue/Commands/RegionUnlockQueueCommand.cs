/*
 * Queues the region-unlock presentation for the city builder screen outside contextual tutorials.
 * On execution it broadcasts a NewRegionMessage with the region config and its player item, then
 * switches the UI to the region unlock state.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Prank.Data;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.Queue.Constraints;
using Branevia.UI.Base;

namespace Branevia.Pepe.Core.PepePlatform.Services.Queue.Commands
{
    public class RegionUnlockQueueCommand : BaseQueueCommand
    {
        private readonly PlayerItem _regionPlayerItem;
        private readonly RegionConfig _regionConfig;

        /// <summary>
        /// Both arguments are stored as given with no null check, so Execute sends whatever was
        /// passed.
        /// </summary>
        public RegionUnlockQueueCommand(RegionConfig region, PlayerItem item)
            : base(EQueuePriority.RegionUnlock, false)
        {
            _regionConfig = region;
            _regionPlayerItem = item;
            this.AddConstraint(new AtCityBuilderStateConstraint());
            this.AddConstraint(new NotInContextualTutorialConstraint());
        }

        public override void Execute()
        {
            MessageRouter.RaiseMessage(
                new NewRegionMessage()
                {
                    NewItem = _regionPlayerItem,
                    Region =  _regionConfig
                });
            UIManager.Instance.ChangeState("REGION_UNLOCK");
        }
    }
}
