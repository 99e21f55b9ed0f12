/*
 * Exposes scheduled periodic rewards from the client periodic-reward service and announces each
 * executed reward on the message router. The announcement sets LimitReached when the reward's
 * quantity has reached its cap. Both lookups return the first match, or null when none matches.
 */
using System.Linq;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Core.PepePlatform.Events;

namespace Branevia.Pepe.Core.PepePlatform.Facade
{
    public class PeriodicFacade
    {
        private readonly IPeriodicReward _periodic;
        
        public PeriodicFacade()
        {
            _periodic = Frictionless.ServiceFactory.Instance.Resolve<ClientServices>().Get<IPeriodicReward>();
            _periodic.OnExecuteScheduledPeriodicReward+=OnPeridiocRewardReceived;
        }

        private void OnPeridiocRewardReceived(PlayerScheduledPeriodicReward obj)
        {
            // For example, Quantity 5 with RewardCap 5 gives LimitReached true, while Quantity 4
            // gives false.
            Messaging.MessageRouter.RaiseMessage(new PeriodicRewardMessage{ItemId = obj.GameItem.RewardItemId, LimitReached = obj.Quantity >= obj.GameItem.RewardCap});
        }

        public PlayerScheduledPeriodicReward GetPlayerScheduledPeriodicByItemId(string scheduledPeriodicId)
        {
            return _periodic.PeriodicRewards.FirstOrDefault(i => i.ItemId == scheduledPeriodicId);
        }
        
        public PlayerScheduledPeriodicReward GetPlayerScheduledPeriodicByRewardItemId(string itemId)
        {
            return _periodic.PeriodicRewards.FirstOrDefault(i => i.GameItem.RewardItemId == itemId);
        }
    }
}
