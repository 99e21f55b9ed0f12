/*
 * While shown, it queues every drop from each RewardDropMessage and then releases them one per
 * frame from Update as UIPrizeRewardsDropMessage. When the queue runs dry, it raises one
 * PrizeRewardsDropMessage and stops until new drops arrive.
 */
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.UI
{
    /// <summary>
    /// Empty signal raised once the queue of drops has been used up.
    /// </summary>
    public class PrizeRewardsDropMessage
    {

    }

    public class PrizeRewardsViewModel : ViewModel
    {
        private readonly Queue<GIItemDropEntity> _rewardQueue;
        private bool _rewarding;
        /// <summary>
        /// Guards against adding or removing the listener twice when OnShow or OnHide repeat.
        /// </summary>
        private bool _listening;

        public PrizeRewardsViewModel()
        {
            _rewardQueue = new Queue<GIItemDropEntity>();
        }

        public override void OnShow()
        {
            base.OnShow();

            if (!_listening)
            {
                _listening = true;
                MessageRouter.AddListener<RewardDropMessage>(OnRewardDropMessageReceived);
            }
        }

        public override void OnHide()
        {
            if (_listening)
            {
                _listening = false;
                MessageRouter.RemoveListener<RewardDropMessage>(OnRewardDropMessageReceived);
            }
            base.OnHide();
        }

        private void OnRewardDropMessageReceived(RewardDropMessage obj)
        {
            for (var i = 0; i < obj.Drops.Count; i++)
            {
                _rewardQueue.Enqueue(obj.Drops[i]);
            }
            if (!_rewarding)
            {
                _rewarding = true;
            }
        }

        [UsedImplicitly]
        private void Update()
        {
            if (!_rewarding)
            {
                return;
            }

            if (_rewardQueue.Count > 0)
            {
                var message = _rewardQueue.Dequeue();
                MessageRouter.RaiseMessage(new UIPrizeRewardsDropMessage
                {
                    Reward = message
                });
            }
            else
            {
                _rewarding = false;
                MessageRouter.RaiseMessage(new PrizeRewardsDropMessage());
            }
        }

    }

    public class UIPrizeRewardsDropMessage
    {
        public GIItemDropEntity Reward;
    }
}
