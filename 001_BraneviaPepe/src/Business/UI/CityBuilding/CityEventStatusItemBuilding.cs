/*
 * Bank-specific notification that turns a bank's slot status into a status, a countdown and a
 * click action on the base item. SetEntityItemId must run before Start so that _bank is resolved.
 * Start then builds the notification and subscribes to crate assignment, contest changes and
 * feature unlocks, rebuilding when one of these concerns this bank. Each rebuild also broadcasts
 * CityBankUpdatedMessage, which the warning markers listen to.
 */
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Events;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.Revenge;
using Branevia.UI.Base;
using UnityEngine;
using ServiceFactory = Frictionless.ServiceFactory;

namespace Branevia.Pepe.Business.UI.CityBuilding
{
	public class CityEventStatusItemBuilding : CityEventStatusItem
	{
		private BankDataInfo _bank;

		#region MonoBehaviour Functions
		protected override void Start()
		{
			base.Start();
			// Without an entity id no bank is known, so the notification is hidden instead of
			// built.
			if (string.IsNullOrEmpty(_entityItemId))
			{
				NotificationReady.Value = false;	
			}
			else
			{
				CreateBankNotification();	
			}
			Messaging.MessageRouter.AddListener<AssignCrateMessage>(OnAssignCrateMessageReceived);
			Messaging.MessageRouter.AddListener<CrateContestStateChangedMessage>(OnCrateContestStateChangedMessageReceived);
			Messaging.MessageRouter.AddListener<FeatureUnlockedMessage>(OnFeatureUnlockedMessageReceived);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			Messaging.MessageRouter.RemoveListener<AssignCrateMessage>(OnAssignCrateMessageReceived);
			Messaging.MessageRouter.RemoveListener<CrateContestStateChangedMessage>(OnCrateContestStateChangedMessageReceived);
			Messaging.MessageRouter.RemoveListener<FeatureUnlockedMessage>(OnFeatureUnlockedMessageReceived);
		}
		#endregion
		
		
		#region Internal Functions
		public override void SetEntityItemId(string itemId)
		{
			base.SetEntityItemId(itemId);
			_bank = ServiceFactory.Instance.Resolve<BankFacade>().GetBankById(itemId);
		}
		
		private void OnAssignCrateMessageReceived(AssignCrateMessage obj)
		{
			// Matched by player item id; nothing happens while _bank is unset.
			if (_bank != null && obj.BankPlayerItem != null && obj.BankPlayerItem.PlayerItemId == _bank.PlayerItemId)
			{
				CreateBankNotification();
			}
		}
		
		private void OnFeatureUnlockedMessageReceived(FeatureUnlockedMessage obj)
		{
			if (obj.Feature == EPlayerItemType.BankUnlocker)
			{
				// Only a Locked label is switched; any other label is left alone.
				if (EventType.Value == ECityEventStatus.Locked)
				{
					EventType.Value = ECityEventStatus.Available;
				}
			}
		}

		private void OpenCrateCallback()
		{
			// Opens a copy built from the bank's crate and blocks further clicks on this item. It
			// then moves the UI to the city builder state before the crates popup.
			var crate = new CrateDataInfo(_bank.GetCrate());
			crate.OpenCrate(false);
			CanClick.Value = false;
			UIManager.Instance.ChangeState("CITY_BUILDER");
			UIManager.Instance.ChangeState("CRATES_POPUP");
		}

		private void OpenBankDialog()
		{
			var facade = ServiceFactory.Instance.Resolve<CityFacade>();
			var bankEntity = facade.GetEntity(_bank.Id);
			// The tap event and selection happen only when the bank has a city entity; the bank is
			// selected and BANK_INFO shown in either case.
			if (bankEntity)
			{
				MessageRouter.RaiseMessage(new EventTapping {ItemId = _bank.Id});
				facade.SelectCityItemByPlayerItemId(_bank.PlayerItemId);
			}
			var bankFacade = ServiceFactory.Instance.Resolve<BankFacade>();
			bankFacade.SelectBank(_bank.Id);
			UIManager.Instance.ChangeState("BANK_INFO");
		}

		private void OnCrateContestStateChangedMessageReceived(CrateContestStateChangedMessage obj)
		{
			// If the bank being notified is the bank we listen to:
			if (_bank != null && obj.LocalBankId == _bank.PlayerItemId)
			{
				CreateBankNotification();
			}
		}

		/// <summary>
		/// Static, so shared by every bank item: it holds the crates for which the crate-stolen
		/// interstitial has already fired. Contested and UnderAttack remove their crate so that a
		/// later Revenge fires it again; 4 is only the starting capacity.
		/// </summary>
		private static List<PlayerItem> _leanplumTriggeredCrate = new List<PlayerItem>(4);
		
		private void CreateBankNotification()
		{
			// Cancels scheduled transitions first so that none from the previous status fire after
			// the rebuild.
			RemoveNotification();

			MessageRouter.RaiseMessage<CityBankUpdatedMessage>(new CityBankUpdatedMessage()
			{
				BankData = _bank
			});
			
			// Timed states show a countdown through SetNotification and then schedule any
			// follow-up, since SetNotification cancels pending ones. Example: Busy with 30,000 ms
			// left shows InProgress counting down 30 s, then turns into Collect with
			// OpenCrateCallback.
			switch (_bank.Status)
			{
				case BankSlotStatus.Locked:
					SetNotification(ECityEventStatus.Locked, 0, OpenBankDialog);
					break;
				case BankSlotStatus.Available:
					SetNotification(ECityEventStatus.Available, 0, OpenBankDialog);
					break;
				case BankSlotStatus.Contested:
					var contestedCrate = _bank.GetCrate();
					var contestedTimeToOpen = contestedCrate.GetTimeToOpen();
					_leanplumTriggeredCrate.Remove(contestedCrate); // We need to re-add the crate since we changed state
					// With no time left no new notification is set, so it stays hidden by the
					// earlier RemoveNotification.
					if (contestedTimeToOpen > 0)
					{
						SetNotification(ECityEventStatus.CrateContested, contestedTimeToOpen / 1000.0, OpenBankDialog);
						ScheduleNotification(ECityEventStatus.Collect, contestedTimeToOpen, OpenCrateCallback);
					}
					break;
				case BankSlotStatus.Busy:
					var busyCrate = _bank.GetCrate();
					// Tutorial crates show InProgress with no countdown and nothing scheduled.
					if(busyCrate.IsTutorialItem)
					{
						SetNotification(ECityEventStatus.InProgress, 0.0, OpenBankDialog);
						break;
					}
					var timeToOpen = busyCrate.GetTimeToOpen();
					if(timeToOpen > 0)
					{
						SetNotification(ECityEventStatus.InProgress, timeToOpen / 1000.0, OpenBankDialog);
						ScheduleNotification(ECityEventStatus.Collect, timeToOpen, OpenCrateCallback);
					}
					else
					{
						SetNotification(ECityEventStatus.Collect, 0, OpenCrateCallback);
					}
					break;
				case BankSlotStatus.UnderAttack:
					var crate = _bank.GetCrate();
					var timeToCrateOpen = crate.GetTimeToOpen();
					// No follow-up state is scheduled for UnderAttack.
					SetNotification(ECityEventStatus.CrateContested, timeToCrateOpen / 1000.0, OpenBankDialog);
					_leanplumTriggeredCrate.Remove(_bank.GetCrate()); // We need to re-add the crate since we changed state
					break;
				case BankSlotStatus.Revenge:
					var revengeCrate = _bank.GetCrate();
					var timerToOpen = revengeCrate.GetTimeToOpen();
					SetNotification(ECityEventStatus.CrateStolen, timerToOpen / 1000.0, OpenBankDialog);
					// After the revenge timer ends, the item reverts to Available with the bank
					// dialog.
					ScheduleNotification(ECityEventStatus.Available, timerToOpen, OpenBankDialog);
					
					// Trigger leanplum when the crate enter revenge
					if (!_leanplumTriggeredCrate.Contains(revengeCrate))
					{
						_leanplumTriggeredCrate.Add(revengeCrate);
						LeanplumInterstitial.Trigger(LeanplumInterstitial.LeanplumInterstitialTrigger.CrateStolen);
					}
					break;
				default:
					// Any other status is shown as Available.
					SetNotification(ECityEventStatus.Available, 0, OpenBankDialog);
					break;
			}
		}
		#endregion
	}
}
