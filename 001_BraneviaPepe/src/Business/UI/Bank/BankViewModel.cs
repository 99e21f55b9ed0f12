/*
 * Drives a bank slot popup by filling the PropertyBinding fields a view reads and by handling its
 * button commands. SetData hands in either a BankDataInfo or a MatchmakingEntry, and OnShow then
 * picks one of three paths: a static preview, a locked slot, or live data. The live-data path
 * registers message listeners and runs UpdateData, the central refresh. UpdateData is rerun by
 * crate-contest and assign-crate messages and after a failed thief lookup, and it starts async
 * opponent lookups whose callbacks fill the Revenge* bindings. Update ticks the crate countdown
 * while _updateTime is set, and OnHide clears the data, frees the loaded crate icon instance and
 * removes the listeners.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.TownRaid;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM.Bindings;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Model;
using Branevia.Pepe.Core.PepePlatform.Services.Account;
using Branevia.Pepe.Core.PepePlatform.Facade.PlayerProfile;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.Revenge;
using Branevia.UI.Base;
using Frictionless;
using Pepe.Client.Services.Common.Model.Response;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Bank
{
	public class BankViewModel : ViewModel
	{
		/// <summary>
		/// Set in the inspector; when true, UpdateDefenders pushes every list it is given, even one
		/// equal to the current DefenderList.
		/// </summary>
		[SerializeField]
		private bool _ignoreSameDefendersCheck;

		/// <summary>
		/// Layer index handed to UIManager.DisableLayer just before switching to the attacker
		/// selection state.
		/// </summary>
		private const int _bankPopupLayer = 1;

		protected AssetFacade _assets;

		protected LocalizationService _local;
		
		protected BankFacade _bankFacade;
		
		protected InventoryFacade _inventory;
		
		protected CharacterFacade _characterFacade;
		
		protected MatchMakingFacade _matchMakingFacade;
		
		protected GameItemFacade _giFacade;
		
		protected CrateFacade _crateFacade;
		
		protected GlobalTimeFacade _globalTimeFacade;
		
		/// <summary>
		/// SetData fills this and _selectedOpponent from the same object with "as", so each is null
		/// unless the data has that type.
		/// </summary>
		protected BankDataInfo _bank;
		
		protected MatchmakingEntry _selectedOpponent;
		
		/// <summary>
		/// Set by UpdateCrate only when the slot holds a crate. Update and OpenCrate read it;
		/// OpenCrate throws while it is null.
		/// </summary>
		protected CrateDataInfo _crate;
		
		/// <summary>
		/// Set when a crate still has time left, so Update refreshes the countdown each frame.
		/// Update clears it once the time runs out.
		/// </summary>
		protected bool _updateTime;
		
		/// <summary>
		/// Set by AssignCrate and by a successful Revenge; TownRaidResponse clears it.
		/// </summary>
		protected bool _waitServerRequest;
		
		private bool _initialized;

		/// <summary>
		/// While true, a stolen-crate lookup that completes leaves RevengeButtonInteract off. It is
		/// reset in OnShow and by a refused revenge.
		/// </summary>
		private bool _isRevengeRequestInProgress;

		/// <summary>
		/// Stops UpdateData from requesting the thief again after OnGetCrateThiefError, which
		/// itself calls UpdateData; without it, a failing lookup would repeat without end. OnShow
		/// resets it.
		/// </summary>
		private bool _crateThiefLookupFailed;

		/// <summary>
		/// Handle of the crate icon instance now held; OnCrateLoaded and OnHide free it before
		/// dropping it.
		/// </summary>
		private IAssetHandle _crateInstanceHandle;

		/// <summary>
		/// Contestant whose details are now in the Revenge* bindings; SetIsOpponentInfoCached
		/// compares against it.
		/// </summary>
		private string _lastOpponentContestantId;

		private const string _revengeHeaderText = "ui_text_opponent_bank";

		/// <summary>
		/// Localized and formatted with the region name and the required player level in OnShow's
		/// preview path.
		/// </summary>
		private const string _regionNameAndUnlockLevel = "bank_region_unlock_name_and_level";
		
		public PropertyBinding<string> TextBankName = new PropertyBinding<string>();
		
		public PropertyBinding<string> GameItemName = new PropertyBinding<string>();
		
		public PropertyBinding<int> TextTotalDefense = new PropertyBinding<int>();
		
		public PropertyBinding<string> TextTimer = new PropertyBinding<string>();
		
		public PropertyBinding<string> TextTotalTime = new PropertyBinding<string>();
		
		public PropertyBinding<Sprite> RegionIconSmall = new PropertyBinding<Sprite>();
		
		public PropertyBinding<MeshMaterialInfo> RegionBase = new PropertyBinding<MeshMaterialInfo>();
		
		public PropertyBinding<string> RegionName = new PropertyBinding<string>();

		public PropertyBinding<string> RegionNameAndLevel = new PropertyBinding<string>();

		public PropertyBinding<Sprite> CrateIcon = new PropertyBinding<Sprite>();
		
		public PropertyBinding<int> TextGems = new PropertyBinding<int>();
		
		public PropertyBinding<int> RequiredPlayerLevel = new PropertyBinding<int>();
		
		public PropertyBinding<int> BankFeatureUnlockLevel = new PropertyBinding<int>();
		
		public PropertyBinding<string> CrateTier = new PropertyBinding<string>();
		
		/// <summary>
		/// Written only by the TextTimerValue setter.
		/// </summary>
		public PropertyBinding<bool> IsTimerActive = new PropertyBinding<bool>();
		
		public PropertyBinding<string> RevengeOpponentName = new PropertyBinding<string>();
		
		public PropertyBinding<int> RevengeOpponentLevel = new PropertyBinding<int>();
		
		public PropertyBinding<int> RevengeOpponentTrophies = new PropertyBinding<int>();
		
		public PropertyBinding<bool> IsLoadingData = new PropertyBinding<bool>();
		
		/// <summary>
		/// True when the Revenge* bindings already describe the current contestant. UpdateData then
		/// hides the loading state and keeps the opponent's region art.
		/// </summary>
		public PropertyBinding<bool> IsOpponentInfoCached = new PropertyBinding<bool>();
		
		public PropertyBinding<string> RevengeOpponentTitle = new PropertyBinding<string>();
		
		public PropertyBinding<bool> HasTitle = new PropertyBinding<bool>();
		
		/// <summary>
		/// Holds a BankSlotStatus cast to int.
		/// </summary>
		public PropertyBinding<int> BankStatus = new PropertyBinding<int>();
		
		public PropertyBinding<bool> BankSlotFree = new PropertyBinding<bool>();
		
		public PropertyBinding<bool> BankUnderAtack = new PropertyBinding<bool>();
		
		public PropertyBinding<bool> BankHasDefenders = new PropertyBinding<bool>();
		
		public PropertyBinding<bool> BankCrateStoled = new PropertyBinding<bool>();
		
		public PropertyBinding<bool> OpemButtonAvailable = new PropertyBinding<bool>();
		
		public PropertyBinding<bool> OpenButtonInteract = new PropertyBinding<bool>();
		
		public PropertyBinding<bool> InstantOpenButtonInteract = new PropertyBinding<bool>();
		
		public PropertyBinding<bool> AttackButtonInteract = new PropertyBinding<bool>();
		
		public PropertyBinding<bool> AssignButtonInteract = new PropertyBinding<bool>();

		public PropertyBinding<bool> AssignButtonActive = new PropertyBinding<bool>();

		public PropertyBinding<bool> RevengeButtonInteract = new PropertyBinding<bool>();

		public PropertyBinding<bool> ChooseAttackBankTutorialBinding = new PropertyBinding<bool>();
		
		/// <summary>
		/// Null when there are no defenders; UpdateDefenders is the only writer.
		/// </summary>
		public PropertyBinding<List<BaseTownRaidCharAttribs>> DefenderList = new PropertyBinding<List<BaseTownRaidCharAttribs>>();
		
		/// <summary>
		/// Resolves every facade once. OnShow calls it first, so the other methods that use the
		/// facades depend on the popup having been shown.
		/// </summary>
		private void Initialize()
		{
			if (!_initialized)
			{
				_assets = ServiceFactory.Instance.Resolve<AssetFacade>();
				_local = ServiceFactory.Instance.Resolve<LocalizationService>();
				_bankFacade = ServiceFactory.Instance.Resolve<BankFacade>();
				_inventory = ServiceFactory.Instance.Resolve<InventoryFacade>();
				_characterFacade = ServiceFactory.Instance.Resolve<CharacterFacade>();
				_matchMakingFacade = ServiceFactory.Instance.Resolve<MatchMakingFacade>();
				_giFacade = ServiceFactory.Instance.Resolve<GameItemFacade>();
				_crateFacade = ServiceFactory.Instance.Resolve<CrateFacade>();
				_globalTimeFacade = ServiceFactory.Instance.Resolve<GlobalTimeFacade>();
				_initialized = true;
			}
		}

		/// <summary>
		/// Data of any other type leaves both fields null, and OnShow then falls back to the bank
		/// selected in BankFacade.
		/// </summary>
		public override void SetData(object data)
		{
			_bank = data as BankDataInfo;
			_selectedOpponent = data as MatchmakingEntry;
		}

		public override void OnHide()
		{
			// The revenge lookup callback reads _bank when it runs, so clearing it here makes a
			// late reply after closing arrive with a null bank.
			_bank = null;
			_selectedOpponent = null;
			_crate = null;
			CrateIcon.Value = null;
			if (_crateInstanceHandle != null)
			{
				_assets.FreeInstance(_crateInstanceHandle.Asset);
				_crateInstanceHandle = null;
			}

			MessageRouter.RemoveListener<TownRaidStatusMessage>(TownRaidResponse);
			MessageRouter.RemoveListener<AssignCrateMessage>(AssignCrateHandler);
			MessageRouter.RemoveListener<CrateContestStateChangedMessage>(UpdateCrate);

			base.OnHide();
		}

		/// <summary>
		/// Resets the per-showing flags, then chooses between a preview, a locked slot and live
		/// data.
		/// </summary>
		public override void OnShow()
		{
			Initialize();
			base.OnShow();
			IsLoadingData.Value = false;
			_isRevengeRequestInProgress = false;
			_crateThiefLookupFailed = false;

			// Preview path: a bank with no player item id shows only static region and unlock
			// details and registers no listeners.
			if (_bank != null && string.IsNullOrEmpty(_bank.PlayerItemId))
			{
				TextBankName.Value = _local.Localize(_bank.Name + "_name");
				RegionIconSmall.Value = _assets.GetGameItemSetupIconById(_bank.RegionId, AssetFacade.EIconType.Small);
				RegionBase.Value = _assets.GetBaseMeshMaterialInfoById(_bank.RegionId);
				RequiredPlayerLevel.Value = _bank.RequiredPlayerLevel;
				RegionName.Value = GetLocalizedRegionName(_bank.RegionId);
				RegionNameAndLevel.Value = string.Format(_local.Localize(_regionNameAndUnlockLevel), RegionName.Value, RequiredPlayerLevel.Value);
			}
			else
			{
				// Locked path: this uses the selected bank from BankFacade, not _bank.
				bool bankUnlocked = _inventory.IsPlayerFeatureAvailable(PlayerFeatureType.Bank);
				if (!bankUnlocked)
				{
					BankDataInfo bank = _bankFacade.GetSelectedBank();
					BankStatus.Value = (int)BankSlotStatus.Locked;
					TextBankName.Value = _local.Localize(bank.Name + "_name");
					BankFeatureUnlockLevel.Value = _giFacade.GetFeatureUnlockLevel(GameItemType.BankUnlocker);
				}
				else
				{
					// CanClaim is a default; UpdateData overwrites it with the bank's own status
					// whenever a bank is present.
					BankStatus.Value = (int)BankSlotStatus.CanClaim;
					MessageRouter.AddListener<TownRaidStatusMessage>(TownRaidResponse);
					MessageRouter.AddListener<AssignCrateMessage>(AssignCrateHandler);
					MessageRouter.AddListener<CrateContestStateChangedMessage>(UpdateCrate);

					// Without data, fall back to the selected bank. A PrizeBattleItemViewModel
					// skips this, so UpdateData then runs with both fields null and sets nothing.
					// The early return leaves the listeners registered until OnHide.
					if (_selectedOpponent == null && _bank == null && !(this is PrizeBattleItemViewModel))
					{
						_bank = _bankFacade.GetSelectedBank();
						if (_bank == null)
						{
							return;
						}
					}
					
					if (_bank != null)
					{
						var crate = _bank.GetCrate();
						if (crate != null)
						{
							// Recomputed before UpdateData so that reopening on the same
							// contestant as last time skips the loading state and keeps the
							// fetched region art.
							SetIsOpponentInfoCached(crate.ContestantId);
						}
					}
					
					UpdateData();
				}
			}
		}

		/// <summary>
		/// Fills bindings from _selectedOpponent when there is no bank, or from _bank, its crate
		/// and any contest on it.
		/// </summary>
		protected void UpdateData()
		{
			if (_bank == null)
			{
				if (_selectedOpponent != null)
				{
					// Opponent view: the region comes from TargetRegionId, and the crate icon
					// loads asynchronously into OnCrateLoaded.
					BankDataInfo bankDataa = _bankFacade.GetBankByRegionId(_selectedOpponent.TargetRegionId);
					GameItemName.Value = bankDataa.Name;
					TextBankName.Value = _local.Localize(bankDataa.Name + "_name");
					RegionIconSmall.Value =
						_assets.GetGameItemSetupIconById(_selectedOpponent.TargetRegionId, AssetFacade.EIconType.Small);
					RegionBase.Value = _assets.GetBaseMeshMaterialInfoById(_selectedOpponent.TargetRegionId);
					TextTimerValue = TimeFormat.FormatTime(_selectedOpponent.TimeToOpen, _local);
					_assets.GetAssetFromAssetMapByType(_selectedOpponent.Crate.Name,
						_selectedOpponent.Crate.AssetsMap, OnCrateLoaded, EAssetType.Icon);
					AttackButtonInteract.Value = true;
					// The cast and ToList build the List<BaseTownRaidCharAttribs> that
					// UpdateDefenders expects.
					UpdateDefenders((from defender in _selectedOpponent.DefendersList.Cast<BaseTownRaidCharAttribs>()
						select defender).ToList());
					
					CrateTier.Value = _selectedOpponent.Crate.TierLocKey;
				}
			}
			else
			{
				GameItemName.Value = _bank.Name;
				TextBankName.Value = _local.Localize(_bank.Name + "_name");
				// This amounts to "status is not Revenge, or the opponent info is not cached", so
				// a cached revenge keeps the opponent's region icon and base set by
				// OnGetBankStolenCrateEntrySuccess.
				if ((!IsOpponentInfoCached.Value && _bank.Status == BankSlotStatus.Revenge) ||
				    _bank.Status != BankSlotStatus.Revenge)
				{
					RegionIconSmall.Value = _assets.GetGameItemSetupIconById(_bank.RegionId, AssetFacade.EIconType.Small);
					RegionBase.Value = _assets.GetBaseMeshMaterialInfoById(_bank.RegionId);
					RegionName.Value = GetLocalizedRegionName(_bank.RegionId);
				}
				
				RequiredPlayerLevel.Value = _bank.RequiredPlayerLevel;
				var crate = _bank.GetCrate();
				UpdateCrate(crate);

				var inventoryCharactersCount = _inventory.GetItemsByType(EPlayerItemType.Character).Count;
				var denfendersCount = _bankFacade.GetDenfendersCount();
				// Assigning needs enough characters left over after the defenders. For example, 8
				// characters with 3 defenders and a minimum of 5 gives 5 >= 5, so it is allowed;
				// with 4 defenders it gives 4, so it is not.
				AssignButtonInteract.Value = (inventoryCharactersCount - denfendersCount) >= _matchMakingFacade.BattleConfig.MinCharactersPerTeam;
				BankStatus.Value = (int)_bank.Status;
				BankCrateStoled.Value = (_bank.Status == BankSlotStatus.Revenge);
				BankUnderAtack.Value = (_bank.Status == BankSlotStatus.UnderAttack);

				if (crate != null)
				{
					CrateTier.Value = crate.GameItem.TierLocKey;

					// A contested or stolen crate triggers a lookup of the other player by the
					// crate's contestant id and that contestant's bank id.
					if (_bank.Status == BankSlotStatus.Contested || _bank.Status == BankSlotStatus.Revenge)
					{
						if (_bank.Status == BankSlotStatus.Revenge)
						{
							TextBankName.Value = _local.Localize(_revengeHeaderText);
						}
						IsLoadingData.Value = !IsOpponentInfoCached.Value;
						string bankId = crate.ContestantInfo.PlayerBankId;
						string playerId = crate.ContestantId;
						// The lambda reads the _bank field when the reply comes back, not when the
						// request was made.
						GetBankStolenCrateEntry(_bank.Status, playerId, bankId, (bankOpponentInfoResult) => OnGetBankStolenCrateEntrySuccess(bankOpponentInfoResult, _bank),
							errorResposne => OnGetBankStolenCrateEntryError(playerId));
					}
				}
				else if (_bank.PlayerItem.HadCrateStolen && !_crateThiefLookupFailed)
				{
					// An empty slot whose crate was stolen looks up the thief by the local account
					// and this bank's player item id. A failure sets _crateThiefLookupFailed, so
					// the rerun of UpdateData skips this branch.
					IsLoadingData.Value = !IsOpponentInfoCached.Value;
					GetBankStolenCrateEntry(_bank.Status, AccountSystem.Instance.Owner, _bank.PlayerItemId,
						OnGetCrateThiefSuccess, x => OnGetCrateThiefError());
				}
			}
		}

		private void GetBankStolenCrateEntry(BankSlotStatus bankSlotStatus, string playerId, string bankId, System.Action<BankStolenCrateEntryResult> callback,
			System.Action<ErrorResponse> errorCallback)
		{
			_matchMakingFacade.GetBankStolenCrateEntry(bankSlotStatus, playerId, bankId, callback, errorCallback);
		}

		/// <summary>
		/// Frees the previous instance before keeping the new handle, so only one icon instance is
		/// held even when UpdateCrate and a lookup callback both request one.
		/// </summary>
		private void OnCrateLoaded(IAssetHandle obj)
		{
			if (_crateInstanceHandle != null)
			{
				_assets.FreeInstance(_crateInstanceHandle.Asset);
			}

			_crateInstanceHandle = obj;
			Sprite crateIcon = _assets.GetSpriteFromAssetHandle(obj);
			CrateIcon.Value = _assets.SafeLoadCrateSprite(crateIcon);
		}

		/// <summary>
		/// Message handler: it reacts only to contest changes on this popup's own bank item, and
		/// opponent views ignore them.
		/// </summary>
		private void UpdateCrate(CrateContestStateChangedMessage obj)
		{
			if (_bank != null && obj.LocalBankId == _bank.PlayerItemId)
			{
				UpdateData();
			}
		}

		/// <summary>
		/// The slot counts as free when there is no crate, or when the crate's ready time has
		/// passed on the server clock and it belongs to someone else. In that case the defenders
		/// are cleared.
		/// </summary>
		protected void UpdateCrate(PlayerItemCrate crate)
		{
			if (crate == null || (crate.ReadyAtMillis <= _globalTimeFacade.ServerTime() && crate.OwnerId != AccountSystem.Instance.Owner))
			{
				UpdateDefenders(new List<BaseTownRaidCharAttribs>());
				BankSlotFree.Value = true;
			}
			else
			{
				_crate = new CrateDataInfo(crate);
				_assets.GetAssetFromAssetMapByType(_crate.GameItem.Name, _crate.GameItem.AssetsMap, OnCrateLoaded, EAssetType.Icon);
				BankSlotFree.Value = false;
				TextTotalTime.Value = TimeFormat.FormatTime(_crate.TimeToOpenInSeconds, _local);
				
				// A ready crate sets the timer to "0", which the TextTimerValue setter treats as
				// an inactive timer.
				if (_crate.TimeToOpenInSeconds <= 0)
				{
					TextTimerValue = "0";
					OpemButtonAvailable.Value = true;
					OpenButtonInteract.Value = true;
				}
				else
				{
					OpemButtonAvailable.Value = false;
					TextTimerValue = TimeFormat.FormatTime(_crate.TimeToOpenInSeconds, _local);
					// Starts Update's per-frame countdown; the gem cost shown is refreshed there
					// as well.
					_updateTime = true;
					int cost = _crate.CostToOpen;
					TextGems.Value = cost;
					InstantOpenButtonInteract.Value = true;
				}

				// A stolen crate's defenders come from the lookup reply instead, so this skips
				// them here.
				if (_bank.Status != BankSlotStatus.Revenge)
				{
					UpdateDefenders((from defender in _bank.GetDefendersAttribs().Cast<BaseTownRaidCharAttribs>() select defender).ToList());
				}
			}
		}

		/// <summary>
		/// A reply with an empty name is handled exactly like a failed lookup.
		/// </summary>
		private void OnGetCrateThiefSuccess(BankStolenCrateEntryResult info)
		{
			if (string.IsNullOrEmpty(info.Name))
			{
				OnGetCrateThiefError();
				return;
			}

			RevengeOpponentLevel.Value = info.Level;
			RevengeOpponentName.Value = info.Name;
			RevengeOpponentTrophies.Value = info.Trophies;

			HasTitle.Value = !string.IsNullOrEmpty(info.TitleId);
			if (HasTitle.Value)
			{
				RevengeOpponentTitle.Value = ServiceFactory.Instance.Resolve<PlayerProfileFacade>().GetTitleById(info.TitleId);
			}

			// Remembers whose details are shown, so a later SetIsOpponentInfoCached call with the
			// same id reports them as cached.
			_lastOpponentContestantId = info.PlayerId;
			IsOpponentInfoCached.Value = true;
			IsLoadingData.Value = false;
		}

		/// <summary>
		/// Blanks the opponent bindings, marks the lookup as failed and refreshes once more. The
		/// flag keeps that refresh from starting another lookup.
		/// </summary>
		private void OnGetCrateThiefError()
		{
			RevengeOpponentLevel.Value = 0;
			RevengeOpponentName.Value = string.Empty;
			RevengeOpponentTrophies.Value = 0;
			HasTitle.Value = false;
			RevengeOpponentTitle.Value = string.Empty;
			IsOpponentInfoCached.Value = false;
			IsLoadingData.Value = false;
			_crateThiefLookupFailed = true;

			UpdateData();
		}

		/// <summary>
		/// Fills the opponent's name, title, region art, crate icon, remaining time and defenders.
		/// A null bank means the popup was closed before the reply came back.
		/// </summary>
		private void OnGetBankStolenCrateEntrySuccess(BankStolenCrateEntryResult info, BankDataInfo bank)
		{
			if (bank == null)
			{
				// This happens when the player closed the popup before getting the info of
				// who's stealing his/her crate. To avoid breaking further code I handled it
				// this way.
				Debug.LogWarning("BankDataInfo is null. User probably closed Bank Info Popup before getting the opponent's info.");
				return;
			}
			
			RevengeOpponentName.Value = info.Name;
			RevengeOpponentLevel.Value = info.Level;
			RevengeOpponentTrophies.Value = info.Trophies;

			HasTitle.Value = !string.IsNullOrEmpty(info.TitleId);
			if (HasTitle.Value)
			{
				RevengeOpponentTitle.Value = ServiceFactory.Instance.Resolve<PlayerProfileFacade>().GetTitleById(info.TitleId);
			}

			if (info.Region == null)
			{
				Debug.LogError($"[BankViewModel.OnGetBankStolenCrateEntrySuccess()] info.Region == null");
			}
			else
			{
				RegionIconSmall.Value = _assets.GetGameItemSetupIconById(info.Region, AssetFacade.EIconType.Small);
				RegionBase.Value = _assets.GetBaseMeshMaterialInfoById(info.Region);
			}
			
			var crate = bank.GetCrate();
			_lastOpponentContestantId = crate.ContestantId;
			// Cached only if the reply carried a name, so the next matching OnShow can skip the
			// loading state.
			IsOpponentInfoCached.Value = !string.IsNullOrEmpty(info.Name);
			IsLoadingData.Value = false;
			// The button stays disabled while a revenge request started by Revenge is still in
			// progress.
			RevengeButtonInteract.Value = !_isRevengeRequestInProgress;
			_assets.GetAssetFromAssetMapByType(crate.GameItem.Name, crate.GameItem.AssetsMap, OnCrateLoaded, EAssetType.Icon);
			
			var globalTime = ServiceFactory.Instance.Resolve<GlobalTimeFacade>();
			// The millisecond difference to the ready time is divided by 1000 and rounded. For
			// example, 90000 ms left gives 90 seconds for TimeFormat.
			var timeLeft = crate.ReadyAtMillis - globalTime.ServerTime();
			timeLeft /= 1000;
			var timeInSeconds = Mathf.RoundToInt(timeLeft);
			TextTimerValue = TimeFormat.FormatTime(timeInSeconds, _local);

			if (info.Defenders == null)
			{
				Debug.LogError($"[BankViewModel.OnGetBankStolenCrateEntrySuccess()] info.Defenders == null");
			}
			else
			{
				UpdateDefenders((from defender in info.Defenders.Cast<BaseTownRaidCharAttribs>() select defender).ToList());
			}
		}

		/// <summary>
		/// On a failed lookup, the cached flag is rechecked against the requested contestant and
		/// revenge is disabled.
		/// </summary>
		private void OnGetBankStolenCrateEntryError(string playerId)
		{
			SetIsOpponentInfoCached(playerId);
			IsLoadingData.Value = false;
			RevengeButtonInteract.Value = false;
		}

		/// <summary>
		/// Skips the update when the new list matches the current one, unless the inspector flag
		/// says otherwise. For example, powers 120, 80 and 50 give a total defense of 250; a null
		/// or empty list clears DefenderList to null.
		/// </summary>
		protected void UpdateDefenders(List<BaseTownRaidCharAttribs> defenders)
		{
			if (!_ignoreSameDefendersCheck && (SameDefenders(DefenderList.Value, defenders)))
			{
				return;
			}

			if (defenders != null && defenders.Any())
			{
				BankHasDefenders.Value = true;
				TextTotalDefense.Value = defenders.Sum(i => i.Power);
				DefenderList.Value = defenders;
			}
			else
			{
				TextTotalDefense.Value = 0;
				BankHasDefenders.Value = false;
				DefenderList.Value = null;
			}
		}

		/// <summary>
		/// Entries match only when game item id, level, evolution, quality and power are all equal;
		/// GameItemId is also passed as the key for IsSameList.
		/// </summary>
		private static bool SameDefenders(List<BaseTownRaidCharAttribs> currentDefenders, 
			List<BaseTownRaidCharAttribs> newDefenders)
		{
			return currentDefenders.IsSameList(newDefenders,
				(x, y) => x.GameItemId == y.GameItemId &&
				          x.Level == y.Level &&
				          x.Evolution == y.Evolution &&
				          x.Quality == y.Quality &&
				          x.Power == y.Power,
				(x) => x.GameItemId);
		}

		/// <summary>
		/// Unity calls this each frame. It rereads the time and the cost from the crate because
		/// both change as time passes; once under one second, the popup switches to the open state
		/// and stops ticking.
		/// </summary>
		protected void Update()
		{
			if (!_updateTime || _crate == null)
			{
				return;
			}

			int timeLeft = _crate.TimeToOpenInSeconds;
			TextTimerValue = TimeFormat.FormatTime(timeLeft, _local);
			TextGems.Value = _crate.CostToOpen;

			if (timeLeft < 1)
			{
				BankStatus.Value = (int)_bank.Status;
				InstantOpenButtonInteract.Value = false;
				OpemButtonAvailable.Value = true;
				OpenButtonInteract.Value = true;
				TextTimerValue = string.Empty;
				_updateTime = false;
			}
		}

		/// <summary>
		/// Write-only helper that keeps IsTimerActive in step: it is false for null, empty or "0",
		/// and true otherwise.
		/// </summary>
		private string TextTimerValue
		{
			set
			{
				IsTimerActive.Value = !string.IsNullOrEmpty(value) && value != "0";
				TextTimer.Value = value;
			}
		}
		
		public virtual void OnInfoButtonClick(){}
		
		public virtual void OpenCrateCommand()
		{
			OpenCrate();
		}

		public virtual void OpenInstantCrateCommand()
		{
			OpenInstantCrate();
		}

		public virtual bool OpenCrate()
		{
			return OpenCrate(instant: false);
		}

		public virtual bool OpenInstantCrate()
		{
			return OpenCrate(instant: true);
		}

		/// <summary>
		/// Returns the crate's own open result; calling this while no crate is shown throws.
		/// </summary>
		private bool OpenCrate(bool instant)
		{
			if (_crate == null)
			{
				throw new System.NullReferenceException("Crate is NULL");
			}
			
			return _crate.OpenCrate(instant);
		}

		/// <summary>
		/// Hides the popup's layer and moves to the attacker selection state, passing on whether
		/// this is a revenge.
		/// </summary>
		private void SelectAttackersScreen(bool isRevenge = false)
		{
			UIManager.Instance.DisableLayer(_bankPopupLayer);
			UIManager.Instance.ChangeState("SET_ATTACKERS", false, isRevenge);
			AttackButtonInteract.Value = true;
		}
		
		/// <summary>
		/// Disables the button and marks the request as in progress before the async target
		/// selection. A refusal re-enables the button; on success it stays off and moves on to
		/// attacker selection.
		/// </summary>
		public virtual void Revenge()
		{
			ServiceFactory.Instance.Resolve<BattleModeFacade>().CancelCurrentStage();
			RevengeButtonInteract.Value = false;
			_isRevengeRequestInProgress = true;
			_matchMakingFacade.SelectRaidTarget(_bank.GetCrate(), ready =>
			{
				if (ready)
				{
					_waitServerRequest = true;
					SelectAttackersScreen(true);
				}
				else
				{
					_isRevengeRequestInProgress = false;
					RevengeButtonInteract.Value = true;
				}
			});
		}

		/// <summary>
		/// Disables the attack button before the synchronous target selection;
		/// SelectAttackersScreen sets it back to interactable.
		/// </summary>
		public virtual void Attack()
		{
			if (_selectedOpponent == null)
				return;
			
			ServiceFactory.Instance.Resolve<BattleModeFacade>().CancelCurrentStage();
			
			AttackButtonInteract.Value = false;
			if (_matchMakingFacade.SelectRaidTarget(_selectedOpponent))
			{
				SelectAttackersScreen(false);
			}
		}

		/// <summary>
		/// Raises the UI message and schedules the button disable even when no bank is set.
		/// AssignCrateHandler turns the button back on if the server does not assign the crate.
		/// </summary>
		public virtual void AssignCrate()
		{
			MessageRouter.RaiseMessage(new UICrateAssignedMessage() { DiscardEnabled = false, OpenEnabled = false });

			StartCoroutine(DisableButtonAtEndOfFrame());

			if (_bank == null)
				return;

			_waitServerRequest = true;
			_bankFacade.SelectBank(_bank.Id);
		}

		/// <summary>
		/// Waits for the end of the frame before disabling the assign button.
		/// </summary>
		private IEnumerator DisableButtonAtEndOfFrame()
		{
			yield return new WaitForEndOfFrame();
			AssignButtonInteract.Value = false;
		}
		
		public void SpinNow()
		{
			ServiceFactory.Instance.Resolve<UIStateResolver>().GotoGacha("gacha_premium");
		}

		/// <summary>
		/// Only clears the waiting flag and changes no binding.
		/// </summary>
		private void TownRaidResponse(TownRaidStatusMessage msg)
		{
			if (!_waitServerRequest)
				return;

			_waitServerRequest = false;
		}

		/// <summary>
		/// Reacts only to the message for this bank's id: a refusal re-enables assigning, and a
		/// success refreshes everything.
		/// </summary>
		private void AssignCrateHandler(AssignCrateMessage msg)
		{
			if (_bank != null && msg.BankPlayerItem != null && msg.BankPlayerItem.ItemId == _bank.Id)
			{
				if (!msg.Assigned)
				{
					AssignButtonInteract.Value = true;
				}
				else
				{
					UpdateData();
				}
			}
		}

		/// <summary>
		/// Logs an error and returns an empty name when the region item is missing.
		/// </summary>
		private string GetLocalizedRegionName(string bankRegionId)
		{
			GIBaseItem giRegion =
				ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemById(bankRegionId, GameItemType.Region);
			if (giRegion == null)
			{
				Debug.LogErrorFormat("[BankViewModel] giRegion is NULL! RegionId = {0}", bankRegionId);
				return string.Empty;
			}

			return _local.GetLocalizedShortRegionName(giRegion.Name, true);
		}

		/// <summary>
		/// Cached only when a name is shown and it belongs to this contestant. For example, after a
		/// lookup for A, checking A gives true and checking B gives false.
		/// </summary>
		private void SetIsOpponentInfoCached(string contestantId)
		{
			IsOpponentInfoCached.Value = !string.IsNullOrEmpty(RevengeOpponentName.Value) && _lastOpponentContestantId == contestantId;
		}

		/// <summary>
		/// Opens the profile of the other party on the crate: the contestant, or the crate owner
		/// when the local account is the contestant. Without a crate it uses the last looked-up id,
		/// and with no id it does nothing.
		/// </summary>
		public virtual void OnPlayerNamePressed()
		{
			var crate = _bank == null ? null : _bank.GetCrate();
			string opponentContestantId = _lastOpponentContestantId;
			if (crate != null)
			{
				opponentContestantId = crate.ContestantId != AccountSystem.Instance.Owner
					? crate.ContestantId
					: crate.OwnerId;
			}

			if (!string.IsNullOrEmpty(opponentContestantId))
			{
				UIManager.Instance.ChangeState("PLAYER_PROFILE", opponentContestantId);
			}
		}
	}
}
