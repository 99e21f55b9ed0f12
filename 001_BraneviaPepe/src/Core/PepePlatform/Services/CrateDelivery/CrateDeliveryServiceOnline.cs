/*
 * Keeps a timed refresh and a local notification running for delivery slots that are waiting for a
 * crate. Initialization runs as a coroutine: it waits on the player inventory, collects its
 * delivery slot items, sets the first timer, subscribes to inventory updates and then marks the
 * service Ready. After that, any inventory message that carries delivery slot items recomputes the
 * timer. When no slot is empty, the timer is cancelled. When a slot is empty, a refresh is
 * scheduled for the soonest future delivery time among the empty slots, and that refresh asks the
 * inventory to reload the crate slots.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.Common;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.Mobile.Notification;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GlobalTime;
using Branevia.Util;
using Frictionless;
using Pepe.Client.Services.Transport.Inventory.CrateDelivery;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Services.CrateDelivery
{
	public class CrateDeliveryServiceOnline : BaseCrateDeliveryService
	{
		/// <summary>
		/// Used as both tags of the scheduled action, so schedule and cancel always address the
		/// same single entry.
		/// </summary>
		private const string _deliveryServiceScheduleTag = "crate_delivery_system";
		
		private readonly List<string> _helperItemIdList;
		private readonly List<GIModel> _cachedModelList;
		
		/// <summary>
		/// Wall-clock time from the start of the initialization coroutine until Ready, including
		/// the frames spent waiting on the inventory; AfterInitialize reports it to analytics.
		/// </summary>
		private TimeSpan _initializeTime;

		private ActionScheduler _schedulerInstance;

		/// <summary>
		/// Resolved lazily on first use; Dispose clears the cached instance, so a later access
		/// resolves it again.
		/// </summary>
		private ActionScheduler _scheduler
		{
			get
			{
				return _schedulerInstance ?? (_schedulerInstance = ServiceFactory.Instance.Resolve<ActionScheduler>());
			}
		}

		private IPlayerInventory _inventory;

		public CrateDeliveryServiceOnline(ClientServices pParent) : base(pParent)
		{
			_helperItemIdList = new List<string>();
			_cachedModelList = new List<GIModel>();
		}

		public override void Initialize()
		{
			EventProxy.StartCoroutine(ManagedInitialization());
		}
		
		private IEnumerator ManagedInitialization()
		{
			var start = DateTime.Now;
			_inventory = _parent.Get<IPlayerInventory>();
			while (_inventory.Status != EStatus.Ready && !_inventory.HasType(EPlayerItemType.DeliverySlot))
			{
				yield return null;
			}

			var items = _inventory.GetItemsByType(EPlayerItemType.DeliverySlot);
			for (int i = 0; i < items.Count; i++)
			{
				// Only items that really are PlayerItemDeliverySlot are kept; other items of the
				// DeliverySlot type are skipped.
				if (items[i] is PlayerItemDeliverySlot slot)
				{
					_deliverySlots.Add(slot);
				}
			}
			UpdateRefreshTimer();
			// Subscribed only here, just before Ready, which is why Dispose unsubscribes only when
			// Status is Ready.
			_inventory.InventoryListeners += OnInventoryUpdate;

			AnalyticsInitSuccess = true;
			Status = EStatus.Ready;
			AnalyticsInitComplete = true;

			_initializeTime = DateTime.Now - start;
		}
		
		public override void AfterInitialize()
		{
			// The timestamp passed is the millisecond component of the current time only.
			AnalyticsManager.Instance.AddCrateDeliveryServiceInitialization(AnalyticsInitSuccess,
				(long)_initializeTime.TotalMilliseconds, DateTime.Now.Millisecond);
		}

		private void SetupLocalNotification(int nextDeliveryTime)
		{
			// Local notifications are used only when the inventory holds a CompetitivePlayUnlocker
			// item; from SetScheduledRefreshTime the time is at least 10, so the positive check
			// passes there.
			if (_inventory.HasType(EPlayerItemType.CompetitivePlayUnlocker) && nextDeliveryTime > 0)
			{
				ServiceFactory.Instance.Resolve<NotificationManager>().ScheduleNotification(ELocalNotificationCategory.CrateDelivery, nextDeliveryTime, null);
			}
		}
		
		private void CancelLocalNotification()
		{
			if (_inventory.HasType(EPlayerItemType.CompetitivePlayUnlocker))
			{
				ServiceFactory.Instance.Resolve<NotificationManager>().CancelNotification(ELocalNotificationCategory.CrateDelivery);
			}
		}

		public override int NextDeliveryTime { get { return GetNextDeliveryTime(); } }

		/// <summary>
		/// A slot with a null or empty StoredCrate counts as empty, meaning it is still waiting for
		/// a delivery.
		/// </summary>
		public bool HasEmptySlot
		{
			get
			{
				for (int i = 0; i < Slots.Count; i++)
				{
					if (string.IsNullOrEmpty(Slots[i].StoredCrate))
					{
						return true;
					}
				}
				return false;
			}
		}

		public override void Dispose()
		{
			if (Status == EStatus.Ready)
			{
				CancelAnyScheduledRefresh();
				_inventory.InventoryListeners -= OnInventoryUpdate;
				_inventory = null;
				_schedulerInstance = null;
			}
			base.Dispose();
		}

		private void OnInventoryUpdate(InventoryItemsMessage obj)
		{
			// Messages with no DeliverySlot items cannot change slot state, so they leave the
			// timer alone.
			if (obj.Items.Any(i => i.Type == EPlayerItemType.DeliverySlot))
			{
				UpdateRefreshTimer();
			}
		}

		private void UpdateRefreshTimer()
		{
			// With every slot filled there is no pending delivery to wait for, so both the refresh
			// and the notification are dropped.
			if (HasEmptySlot)
			{
				SetScheduledRefreshTime();
			}
			else
			{
				CancelAnyScheduledRefresh();
			}
		}

		private void SetScheduledRefreshTime()
		{
			int secondsFromNextDelivery = GetNextDeliveryTime();
			
			// When all crates are delivered the secondsFromNextDelivery will be zero, so we need to keep it restricted to a positive value that is greater than the wanted interval
			int scheduleTime = Mathf.Max(10, secondsFromNextDelivery);

			SetupLocalNotification(scheduleTime);

			// Example: if the nearest delivery is 45 s away, the refresh and the notification are
			// set for 45 s; if it is 0 (nothing pending), both are set for 10 s.
			_scheduler.ScheduleAction(_deliveryServiceScheduleTag, _deliveryServiceScheduleTag, scheduleTime, RefreshSlots, false, true);
		}

		private void CancelAnyScheduledRefresh()
		{
			CancelLocalNotification(); 
			
			_scheduler.CancelScheduledActions(_deliveryServiceScheduleTag, _deliveryServiceScheduleTag);
		}

		/// <summary>
		/// Invoked by the scheduler when the timer fires; the inventory refresh it ends with
		/// normally sends DeliverySlot updates that reach OnInventoryUpdate and re-arm the timer.
		/// </summary>
		private void RefreshSlots()
		{
			_helperItemIdList.Clear();
			for (int i = 0; i < Slots.Count; i++)
			{
				if (_helperItemIdList.Contains(Slots[i].ItemId))
				{
					continue;
				}
				_helperItemIdList.Add(Slots[i].ItemId);
			}
			_parent.Get<BaseGameItemService>().GetGameItemsByType(_cachedModelList, GameItemType.Crate);
			for (int i = 0; i < _cachedModelList.Count; i++)
			{
				_helperItemIdList.Add(_cachedModelList[i].Id);
			}
			_cachedModelList.Clear();
			_inventory.RefreshCrateSlots();
		}

		/// <summary>
		/// Returns whole seconds until the soonest delivery among empty slots, or 0 if there are no
		/// slots or no empty slot has a future time.
		/// </summary>
		private int GetNextDeliveryTime()
		{
			if (Slots.Count <= 0)
			{
				return 0;
			}
			
			long now = _parent.Get<IGlobalTime>().ServerTime();

			PlayerItemDeliverySlot slotWithClosestDeliveryTime = null;
			for (int i = 0; i < Slots.Count; i++)
			{
				// Filled slots are skipped; only slots awaiting a crate have a meaningful delivery
				// time.
				if (!string.IsNullOrEmpty(Slots[i].StoredCrate))
				{
					continue;
				}

				long slotNextDeliveryTime = Slots[i].NextDeliveryTime;
				if (slotNextDeliveryTime > now)
				{
					if (slotWithClosestDeliveryTime == null || slotWithClosestDeliveryTime.NextDeliveryTime > slotNextDeliveryTime)
					{
						slotWithClosestDeliveryTime = Slots[i];
					}
				}
			}

			// Server time and slot times are in the same unit, divided by 1000 to get seconds with
			// truncation; e.g. now 1000000 and slot 1045500 gives 45500/1000 = 45.
			return slotWithClosestDeliveryTime == null ? 0 : (int)((slotWithClosestDeliveryTime.NextDeliveryTime - now) / 1000);
		}
	}
}
