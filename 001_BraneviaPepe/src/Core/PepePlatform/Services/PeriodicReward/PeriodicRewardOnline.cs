/*
 * Keeps each periodic reward item claimed on the server as its period runs out. AfterInitialize
 * walks every PeriodicReward game item. One with no inventory entry is requested at once, a due
 * one is checked against its cap and claimed, and the rest are scheduled on the ActionScheduler
 * for the time left. A successful response updates the inventory entry, schedules the next claim
 * one full period later and raises a PeriodicRewardMessage. Rewards held back by the cap or by a
 * failed request wait in _observedItems until an inventory change touches their reward item.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Common;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GlobalTime;
using Branevia.Messaging;
using Pepe.Client.Services;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Service.Reward.Periodic;
using Pepe.Client.Services.Transport.Data.Player.Item.Reward.Periodic;
using Pepe.Client.Services.Transport.Reward.Periodic;

namespace Branevia.Pepe.Core.PepePlatform.Services.PeriodicReward {
	public class PeriodicRewardOnline : IPeriodicReward {
		IGlobalTime _globalTime;
		ActionScheduler _scheduler;
		const string _schedulerTag = "periodic_reward";
		/// <summary>
		/// Models to retry from OnInventoryChanged: either their reward item was at RewardCap, or
		/// their server request failed.
		/// </summary>
		List<GIPeriodicReward> _observedItems;
		
		#region Initialization

		public PeriodicRewardOnline(ClientServices pParent) : base(pParent) { }

        public override void Initialize() {
			_observedItems = new List<GIPeriodicReward>();
			_scheduler = Frictionless.ServiceFactory.Instance.Resolve<ActionScheduler>();
			_globalTime = _parent.Get<IGlobalTime>();
			Status = EStatus.Ready;
			AnalyticsInitComplete = true;
		}

		public override void AfterInitialize() {
			long timestamp = _globalTime.ServerTime();
			var periodicRewardItems = _parent.Get<BaseGameItemService>().GetGameItemsSourceByType(GameItemType.PeriodicReward);

			for (int i = 0; i < periodicRewardItems.Count; i++) {
				GIPeriodicReward rewardModel = (GIPeriodicReward)periodicRewardItems[i];
				var rewardInv = _parent.Get<IPlayerInventory>().GetItemByItemId(rewardModel.Id) as PlayerScheduledPeriodicReward;

				if (rewardInv != null) {
					// The scheduler delay is this difference divided by 1000, so 90000 still to go
					// becomes 90.0.
					long nextUpdate = rewardInv.LastUpdate + rewardModel.RewardPeriod;

					if (nextUpdate <= timestamp) {
						CheckAndClaim(rewardModel);
					} else {
						_scheduler.ScheduleAction(_schedulerTag, rewardInv.ItemId, (nextUpdate - timestamp) / 1000d,
							() => CheckAndClaim(rewardModel), false, true);
					}
				} else {
					// With no inventory entry yet, the cap cannot be checked, so the request is
					// sent directly.
					ExecutePeriodicReward(rewardModel);
				}
			}

			// Subscribed only after the startup pass, so that pass does not trigger
			// inventory-driven retries.
			_parent.Get<IPlayerInventory>().InventoryListeners += OnInventoryChanged;
		}

		public override void Dispose() {
			IPlayerInventory inv = _parent.Get<IPlayerInventory>();

			if (inv != null) {
				inv.InventoryListeners -= OnInventoryChanged;
			}

			base.Dispose();
		}

		#endregion

		void CheckAndClaim(GIPeriodicReward model) {
			if (!ClaimPeriodicReward(model)) {
				_observedItems.Add(model);
			}
		}

		bool ClaimPeriodicReward(GIPeriodicReward model) {
			// Returning false lets CheckAndClaim put the model in _observedItems instead of
			// dropping it.
			if (_parent.Get<IPlayerInventory>().GetItemByItemId(model.RewardItemId).Quantity >= model.RewardCap) {
				return false;
			}

			ExecutePeriodicReward(model);
			return true;
		}

		void ExecutePeriodicReward(GIPeriodicReward model) {
			ExecuteScheduledPeriodicReward request = new ExecuteScheduledPeriodicReward(
				new TExecuteScheduledPeriodicRewardRequest {PeriodicRewardTypeId = model.Id},
				null,
				error => { _observedItems.Add(model); },
				ExecuteScheduledPeriodicRewardSuccess);

			PepePlatformFacade.Instance().MakeRequest(request, false);
		}

		void ExecuteScheduledPeriodicRewardSuccess(ParsedServiceResponse<TScheduledPeriodicReward> parsedServiceResponse) {
			var inventory = _parent.Get<IPlayerInventory>();
			// The inventory cache is updated first, so the item looked up below holds the server's
			// state.
			inventory.CacheUpdateCallback(parsedServiceResponse);
			Branevia.Pepe.Core.PepePlatform.Facade.EventLeaderboard.EventLeaderboardDeltaDispatcher.Instance.Dispatch(parsedServiceResponse.EventLeaderboardsDeltas);

			PlayerScheduledPeriodicReward item = (PlayerScheduledPeriodicReward)inventory.GetItemByItemId(parsedServiceResponse.ServiceResponse.ItemId);
			item.Quantity = parsedServiceResponse.ServiceResponse.Quantity;
			item.LastUpdate = parsedServiceResponse.ServiceResponse.LastUpdate;
			GIPeriodicReward rewardModel = item.GetGameItem<GIPeriodicReward>();
			// The model copies the server's custom reward settings before RewardPeriod is read for
			// the next schedule.
			rewardModel.Copy(parsedServiceResponse.ServiceResponse.CustomPeriodicReward);
			_scheduler.ScheduleAction(_schedulerTag, item.ItemId, rewardModel.RewardPeriod / 1000d, () => CheckAndClaim(rewardModel), false, true);

			MessageRouter.RaiseMessage(new PeriodicRewardMessage {
				ItemId = rewardModel.RewardItemId,
				LimitReached = item.Quantity >= item.GetGameItem<GIPeriodicReward>().RewardCap
			});
		}

		void OnInventoryChanged(InventoryItemsMessage msg) {
			if (_observedItems.Count > 0) {
				int i = 0;
				// The index only advances when an item is kept, because RemoveAt shifts the next
				// item into slot i.
				while (i < _observedItems.Count) {
					if (msg.Items.Exists(p => p.ItemId == _observedItems[i].RewardItemId) &&
						ClaimPeriodicReward(_observedItems[i])) {
						_observedItems.RemoveAt(i);
					} else {
						i++;
					}
				}
			}
		}
	}
}
