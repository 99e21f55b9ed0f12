/*
 * Keeps the city view's notification badges on character houses and banks in step with game state.
 * At Start it launches a coroutine that rebuilds every badge after a three-second delay, and it
 * subscribes to router messages for crates, missions, new buildings, collected prizes, unlocked
 * characters and revenge changes. Each handler removes or adds the badge for one city item through
 * CityFacade. Each badge carries a tap callback that opens a dialog, claims a mission reward or
 * opens a crate. The full rebuild runs again each time the UI enters CITY_BUILDER, but only once
 * the previous rebuild has finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Frictionless;
using Branevia.Messaging;
using Branevia.UI.Base;
using Branevia.UI.Base.Data;
using Branevia.Pepe.Core.PepePlatform;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Mission;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Events;
using Branevia.Pepe.Business.UI.UIMessages;
using Branevia.Pepe.Core.PepePlatform.Revenge;

namespace Branevia.Pepe.Business.UI.CityBuilding
{

	public class CityEventListener : MonoBehaviour
	{
		// Facades
		private MissionSystemFacade _missionFacade;
		private CityFacade _cityFacade;
		private BankFacade _bankFacade;
		private CharacterFacade _characterFacade;
		private UIManager _uiManager;
		/// <summary>
		/// Cleared when a rebuild starts and set when it ends, so a state change during the
		/// three-second wait does not start a second overlapping rebuild.
		/// </summary>
		private bool _initialized;
		private CrateFacade _crateFacade;

		/// <summary>
		/// Resolves the facades once here so that Start, the coroutine and every handler can use
		/// them; each must already be registered with ServiceFactory.
		/// </summary>
		protected void Awake()
		{
			_missionFacade = ServiceFactory.Instance.Resolve<MissionSystemFacade>();
			_cityFacade = ServiceFactory.Instance.Resolve<CityFacade>();
			_bankFacade = ServiceFactory.Instance.Resolve<BankFacade>();
			_characterFacade = ServiceFactory.Instance.Resolve<CharacterFacade>();
			_crateFacade = ServiceFactory.Instance.Resolve<CrateFacade>();
			_uiManager = UIManager.Instance;
		}

		protected void Start()
		{
			StartCoroutine(CreateCityNotifications());
			MessageRouter.AddListener<AssignCrateMessage>(OnAssignCrateMessageReceived);
			MessageRouter.AddListener<MissionStartActionEvent>(OnMissionStartActionEventRecevied);
			MessageRouter.AddListener<NewBuildingReadyMessage>(OnNewBuildingReadyMessageReceived);
			MessageRouter.AddListener<CharacterCollectPrizeMessage>(OnCharacterCollectPrizeMessageReceived);
			MessageRouter.AddListener<NewCharacterUnlockedMessage>(OnNewCharacterUnlockedMessageReceived);
			MessageRouter.AddListener<RevengeStateChanged>(OnRevengeStateChangedReceived);

			_uiManager.OnAfterViewStateChange += OnAfterViewStateChange;
		}

		/// <summary>
		/// Removes every subscription made in Start, including the UIManager event, so messages no
		/// longer reach a destroyed listener.
		/// </summary>
		protected void OnDestroy()
		{
			MessageRouter.RemoveListener<AssignCrateMessage>(OnAssignCrateMessageReceived);
			MessageRouter.RemoveListener<MissionStartActionEvent>(OnMissionStartActionEventRecevied);
			MessageRouter.RemoveListener<NewBuildingReadyMessage>(OnNewBuildingReadyMessageReceived);
			MessageRouter.RemoveListener<CharacterCollectPrizeMessage>(OnCharacterCollectPrizeMessageReceived);
			MessageRouter.RemoveListener<NewCharacterUnlockedMessage>(OnNewCharacterUnlockedMessageReceived);
			MessageRouter.RemoveListener<RevengeStateChanged>(OnRevengeStateChangedReceived);
			_uiManager.OnAfterViewStateChange -= OnAfterViewStateChange;
		}

		private IEnumerator CreateCityNotifications()
		{
			// Wait until city start loading entities
			_initialized = false;
			yield return new WaitForSeconds(3f);

			//Character
			var charactersList = _characterFacade.GetCharactersList();
			foreach (var item in charactersList.Where(c => c.Unlocked && c.HasHouse()))
			{
				CreateCharacterNotification(item.PlayerItem);
			}

			var inventory = ServiceFactory.Instance.Resolve<InventoryFacade>();
			// Materialised once so that each bank's filter below reuses the same list instead of
			// querying the inventory again.
			var revengeList = inventory.GetItemsByType(EPlayerItemType.Revenge).OfType<PlayerItemRevenge>().ToList();

			// Bank
			var banks = inventory.GetItemsByType(EPlayerItemType.Building).OfType<PlayerItemBuildingBank>();
			foreach (var playerItem in banks)
			{
				var bankPlayerItemId = playerItem.PlayerItemId;
				// Revenge items are matched on the bank's PlayerItemId, while the badge itself is
				// keyed by the bank's ItemId.
				CreateBankNotification(playerItem.ItemId, revengeList.Where(i => i.PlayerBankId == bankPlayerItemId));
			}

			_initialized = true;
		}

		//.. Bank
		private void CreateBankNotification(string gameItemId, IEnumerable<PlayerItemRevenge> revengeList)
		{
			// Remove current
			_cityFacade.RemoveNotification(gameItemId);

			var bank = _bankFacade.GetBankById(gameItemId);
			// An unowned bank keeps no badge after the removal above.
			if (bank.PlayerItem == null)
				return;

			// With no crate slots there is no countdown: AssignCrate if any revenge item is
			// Available, otherwise None.
			if (!bank.PlayerItem.PlayerCrateSlots.Any())
			{
				_cityFacade.AddNotification(
					gameItemId,
					revengeList.Any(i => i.State == EPlayerRevengeState.Available) ? ECityEventStatus.AssignCrate : ECityEventStatus.None,
					0f, () => OpenBankDialog(bank.PlayerItem));

				return;
			}

			// Only the first slot decides the badge.
			var bankSlot = bank.CrateSlots().First();
			if (bankSlot.Crate.Contested)
			{
				// A raid in progress shows CrateContested with no timer and no scheduled collect.
				if (revengeList.Any(i => i.State == EPlayerRevengeState.RaidInProgress))
				{
					_cityFacade.AddNotification(
						bank.Id, ECityEventStatus.CrateContested,
						0, () => OpenBankDialog(bank.PlayerItem));
				}
				else
				{
					// Assing notification
					var openTime = bankSlot.Crate.TimeToOpenInSeconds;
					// Counts down to opening, showing InProgress once the crate has been returned.
					// The collect alert is scheduled one second after the countdown ends,
					// converted by ×1000; for example, 60 seconds to open gives 61000.
					_cityFacade.AddNotification(
						bank.Id,
						revengeList.Any(i => i.State == EPlayerRevengeState.CrateReturned) ? ECityEventStatus.InProgress : ECityEventStatus.CrateContested,
						openTime,
						() => OpenBankDialog(bank.PlayerItem));

					// Schedule alert notification
					_cityFacade.ScheduleNotification(
						bank.Id, ECityEventStatus.Collect, (++openTime) * 1000,
						() => OpenCrateCallback(bankSlot.Crate.PlayerId));
				}
			}
			else
			{
				// For an uncontested crate a raid still overrides everything and ends here.
				if (revengeList.Any(i => i.State == EPlayerRevengeState.RaidInProgress))
				{
					_cityFacade.AddNotification(
						bank.Id, ECityEventStatus.CrateContested,
						0, () => OpenBankDialog(bank.PlayerItem));

					return;
				}

				// Tutorial crates show InProgress with no timer and get no collect alert.
				if (bankSlot.Crate.PlayerItemCrate.IsTutorialItem)
				{
					// Assing notification
					_cityFacade.AddNotification(
						bank.Id,
						ECityEventStatus.InProgress,
						0,
						() => OpenBankDialog(bank.PlayerItem));
				}
				else
				{
					// Assing notification
					var openTime = bankSlot.Crate.TimeToOpenInSeconds;
					_cityFacade.AddNotification(
						bank.Id,
						ECityEventStatus.InProgress,
						openTime,
						() => OpenBankDialog(bank.PlayerItem));

					// Schedule alert notification
					_cityFacade.ScheduleNotification(
						bank.Id, ECityEventStatus.Collect, (++openTime) * 1000,
						() => OpenCrateCallback(bankSlot.Crate.PlayerId));
				}
			}
		}

		//.. Character
		private void CreateCharacterNotification(PlayerItemCharacter playerItem)
		{
			// Characters with mission actions are built in the city first, using the skin for
			// their evolution level. Their badge is chosen in the callback, once the build has
			// completed. Characters without actions get Available immediately.
			var missions = _missionFacade.GetCharacterActions(playerItem.ItemId, playerItem.PlayerItemId);
			if (missions.Any())
			{
				var skinIndex = _characterFacade.GetCharacterByGameItemId(playerItem.ItemId).GameItem.RetrieveSkinIndex(playerItem.EvolutionLevel);
				_cityFacade.BuildCharacter(
					playerItem.ItemId, skinIndex,
					(id, anchor) =>
					{
						// A Started action takes priority over a Completed one. Its collect alert
						// is scheduled from the remaining seconds ×1000, floored at 1, so an
						// action that is already due still fires; for example, 0.0004 s gives 0,
						// which becomes 1.
						var currentAction = missions.FirstOrDefault(i => i.Status == EMissionActionStatus.Started);
						if (currentAction != null)
						{
							if (currentAction.PlayerItem.IsTutorialItem) return;

							_cityFacade.ScheduleNotification(
								playerItem.ItemId, ECityEventStatus.Collect,
								Mathf.Max(1, (int)(currentAction.RemainingTimeInSecs * 1000f)),
								() => ActionCollectReward(currentAction)
							);
						}
						else
						{
							// With nothing running, a completed action shows Collect at once;
							// otherwise Available opens the missions dialog.
							var completed = missions.FirstOrDefault(i => i.Status == EMissionActionStatus.Completed);
							if (completed != null)
							{
								_cityFacade.AddNotification(playerItem.ItemId, ECityEventStatus.Collect, 0, () => ActionCollectReward(completed));
							}
							else
							{
								_cityFacade.AddNotification(playerItem.ItemId, ECityEventStatus.Available, 0, () => OpenActionDialog(playerItem));
							}
						}
					}
				);
			}
			else
			{
				_cityFacade.AddNotification(playerItem.ItemId, ECityEventStatus.Available, 0, () => OpenActionDialog(playerItem));
			}
		}

		// Messages to respond

		private void OnRevengeStateChangedReceived(RevengeStateChanged obj)
		{
			// Rebuilds each affected bank once. It passes only the changed revenge items for that
			// bank, not the full inventory list, and looks the bank up by player id to get its
			// item id.
			foreach (var bankId in obj.ChangedItemList.Select(i => i.RevengeItem.PlayerBankId).Distinct())
			{
				CreateBankNotification(
					_bankFacade.GetBankByPlayerId(bankId).Id,
					obj.ChangedItemList.Select(i => i.RevengeItem).Where(i => i.PlayerBankId == bankId));
			}
		}

		private void OnCharacterCollectPrizeMessageReceived(CharacterCollectPrizeMessage obj)
		{
			// After a prize is collected the badge is reset to Available.
			_cityFacade.RemoveNotification(obj.CharacterItem.ItemId);
			_cityFacade.AddNotification(obj.CharacterItem.ItemId, ECityEventStatus.Available, 0, () => OpenActionDialog(obj.CharacterItem));
		}

		private void OnAssignCrateMessageReceived(AssignCrateMessage obj)
		{
			// Messages without a bank are ignored.
			if (obj.BankPlayerItem != null)
			{
				if (obj.Assigned)
				{
					var readyTimeMillis = obj.CratePlayerItem.ReadyAtMillis - ServiceFactory.Instance.Resolve<GlobalTimeFacade>().ServerTime();
					// Converts the remaining milliseconds to whole seconds, rounding up, with 0
					// once the crate is ready; for example, 2500 ms gives 3. From here on the
					// variable holds seconds.
					readyTimeMillis = readyTimeMillis > 0 ? Mathf.CeilToInt(readyTimeMillis / 1000f) : 0;

					// Assing notification
					var notificationType = obj.CratePlayerItem.Contested ? ECityEventStatus.CrateContested : ECityEventStatus.InProgress;
					_cityFacade.AddNotification(obj.BankPlayerItem.ItemId, notificationType, readyTimeMillis, () => OpenBankDialog(obj.BankPlayerItem));

					bool isTutorial = _crateFacade.GetPlayerCrateByPlayerItemId(obj.CratePlayerItem.PlayerItemId).PlayerItemCrate.IsTutorialItem;
					// The collect alert is scheduled one second after the crate is ready. Tutorial
					// crates get no alert.
					if (isTutorial == false)
					{
						// Schedule alert notification
						_cityFacade.ScheduleNotification(
							obj.BankPlayerItem.ItemId, ECityEventStatus.Collect, (++readyTimeMillis) * 1000,
							() => OpenCrateCallback(obj.CratePlayerItem.PlayerItemId)
						);
					}
				}
				else
				{
					// An unassigned crate leaves the bank Available.
					_cityFacade.AddNotification(obj.BankPlayerItem.ItemId, ECityEventStatus.Available, 0, () => OpenBankDialog(obj.BankPlayerItem));
				}
			}
		}

		private void OnMissionStartActionEventRecevied(MissionStartActionEvent obj)
		{
			// Start notification collect
			var itemId = _characterFacade.GetCharacterByPlayerItemId(obj.PlayerAction.CharacterId).PlayerItem.ItemId;
			_cityFacade.RemoveNotification(itemId);
			if (obj.PlayerAction.PlayerItem.IsTutorialItem == false)
			{
				// Multiplying by the long 1000L keeps long durations from overflowing int.
				_cityFacade.ScheduleNotification(
					itemId, ECityEventStatus.Collect,
					obj.PlayerAction.DurationInSecs * 1000L,
					() => ActionCollectReward(obj.PlayerAction)
				);
			}
		}

		private void OnNewBuildingReadyMessageReceived(NewBuildingReadyMessage obj)
		{
			// Items that are not buildings are ignored, as are building subtypes other than House
			// and Bank.
			if (!(obj.NewItem is PlayerItemBuilding newbuilding)) return;

			switch (newbuilding.SubType)
			{
				case EBuildingSubtype.House:
					// Characters whose HouseId equals the new building's ItemId get their badge
					// now that their house exists.
					var characters = _characterFacade.GetCharactersList().Where(c => c.PlayerItem != null && c.HouseId == newbuilding.ItemId);
					foreach (var character in characters)
					{
						CreateCharacterNotification(character.PlayerItem);
					}
					break;

				case EBuildingSubtype.Bank:
					// With an empty revenge list every raid check is false, and a bank with no
					// crate slots shows None.
					CreateBankNotification(newbuilding.ItemId, new PlayerItemRevenge[0]);
					break;
			}
		}

		private void OnNewCharacterUnlockedMessageReceived(NewCharacterUnlockedMessage obj)
		{
			var characterDataInfo = _characterFacade.GetCharacterByGameItemId(obj.NewItem.ItemId);
			// Characters without a house get no badge here; the House branch above creates it when
			// the house is built.
			if (characterDataInfo.HasHouse())
			{
				CreateCharacterNotification(characterDataInfo.PlayerItem);
			}
		}

		private void OnAfterViewStateChange(string old, string current, int layer, object context)
		{
			// Compares against the exact state name and skips if a rebuild has not yet finished.
			if (_initialized && current.Equals("CITY_BUILDER"))
			{
				StartCoroutine(CreateCityNotifications());
			}
		}

		// Callback
		private void OpenCrateCallback(string playerItemId)
		{
			// First throws InvalidOperationException if no slot holds a crate with this player id.
			// It then opens the crate and switches to the crates popup and back to the city state.
			var bankSlot = _bankFacade.GetBankSlots().First(i => i.Crate != null && i.Crate.PlayerId == playerItemId);
			bankSlot.Crate.OpenCrate(false);
			_uiManager.ChangeState("CRATES_POPUP", false, null);
			_uiManager.ChangeState("CITY_BUILDER", false, null);
		}

		private void ActionCollectReward(PlayerAction action)
		{
			var itemId = _characterFacade.GetCharacterByPlayerItemId(action.CharacterId).PlayerItem.ItemId;
			// The notification is removed by the character's ItemId, the same id it was added
			// under.
			_cityFacade.RemoveNotification(itemId);
			// The badge is removed before the reward is claimed.
			action.ClaimReward();
		}

		private void OpenActionDialog(PlayerItemCharacter playerItem)
		{
			// Announces the billboard tap, selects the character in the city and opens the
			// missions dialog.
			MessageRouter.RaiseMessage(new EventCharacterBillboardTapped { ItemId = playerItem.ItemId });

			_cityFacade.SelectCityItemByPlayerItemId(playerItem.PlayerItemId);
			_uiManager.ChangeState("CHARACTER_MISSIONS", false, null);
		}

		private void OpenBankDialog(PlayerItemBuildingBank bank)
		{
			var entity = _cityFacade.GetEntity(bank.ItemId);
			// The Unity object test is false for a missing or destroyed entity. In that case the
			// tap message and city selection are skipped, but the bank is still selected and
			// BANK_INFO opened.
			if (entity)
			{
				MessageRouter.RaiseMessage(new EventTapping { ItemId = bank.ItemId });
				_cityFacade.SelectCityItemByPlayerItemId(bank.PlayerItemId);
			}
			_bankFacade.SelectBank(bank.ItemId);
			_uiManager.ChangeState("BANK_INFO", false, null);
		}
	}
}
