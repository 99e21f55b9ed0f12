/*
 * Drives the screen where the player picks defender characters for the selected bank before
 * assigning a crate to it. OnShow runs Init, which resolves services once, recomputes the slot
 * limit and fills the region, crate and slot bindings. OnShow then clears the facade's defenders
 * and subscribes to four router messages, which OnHide unsubscribes. New-defender and
 * removed-defender messages fill or empty slots and keep TotalDefense and HasDefense in step.
 * BtnDefend and the confirmation message both end in CrateAssign, which either opens a
 * confirmation popup or hands the filled slots' attributes to the bank and returns home.
 */
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.TownRaid;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.Pepe.Business.UI.UIMessages;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM.Bindings;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.UI.Base;
using Branevia.Util;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Bank
{
	public class SetDefendersBankViewModel : ViewModel
	{
		#region Fields
		#region Private Fields

		/// <summary>
		/// Slot view models set through Unity serialization; _validDefenders, the TotalDefense sum
		/// and both defender message handlers skip null entries.
		/// </summary>
		[SerializeField, UsedImplicitly]
		private DefenderButtonViewModel[] _defenderEntries;

		/// <summary>
		/// Lower bound read from BattleConfig.MinCharactersPerTeam; HasDefense turns true once at
		/// least this many slots hold a character.
		/// </summary>
		private int _minDefenders;
		/// <summary>
		/// Slot limit from GetMaxDefenders, recomputed on each show and on inventory updates.
		/// OnNewDefenderMessageReceived only fills slots below this index, and CrateAssign compares
		/// the filled count to it.
		/// </summary>
		private int _maxDefenders;

		/// <summary>
		/// Guards the one-time service resolution in Init.
		/// </summary>
		private bool _initialized;
		private LocalizationService _locale;
		private BankFacade _bankFacade;
		private AssetFacade _assetFacade;
		private MatchMakingFacade _matchMakingFacade;
		private InventoryFacade _inventory;
		private UiFlowFacade _uiFlowFacade;
		/// <summary>
		/// Handle of the crate icon load started in Init; OnHide unloads it and clears the field.
		/// </summary>
		private IAssetHandle _tempHandle;
		/// <summary>
		/// Crate passed in through SetData; Init reads its GameItem for the tier key and icon.
		/// </summary>
		private CrateDataInfo _crateInfo;

		#endregion
		#region Bindings

		public PropertyBinding<string> Title;
		public PropertyBinding<string> CrateTier;
		public PropertyBinding<Sprite> RegionIcon;
		public PropertyBinding<Color> RegionColor;
		public PropertyBinding<MeshMaterialInfo> RegionBase;
		public PropertyBinding<Sprite> CrateIcon;
		
		public PropertyBinding<int> TotalDefense;
		public PropertyBinding<bool> HasDefense;
		public PropertyBinding<bool> MaxDefense;
		public PropertyBinding<bool> ActivateDefend;
		public PropertyBinding<bool> ActivateDefendPrank;
		public PropertyBinding<bool> TutorialTapDefendBinding;

		#endregion
		#endregion

		#region Properties

		/// <summary>
		/// Counts non-null slots that hold a character; compared with _minDefenders for HasDefense
		/// and with _maxDefenders in CrateAssign.
		/// </summary>
		private int _validDefenders
		{
			get { return _defenderEntries.Count(i => i != null && i.HasCharacter); }
		}

		#endregion

		#region Methods
		#region Public Methods
		public SetDefendersBankViewModel()
		{
		}

		/// <summary>
		/// Returns how many more characters can defend: owned characters minus the count from
		/// GetDenfendersCount, capped at MaxCharactersPerTeam. For example, 10 owned and 7 counted
		/// gives 3, which is under a cap of 5; 10 owned and 2 counted gives 8, which is capped to
		/// 5.
		/// </summary>
		private int GetMaxDefenders()
		{
			var maxDefenders = _inventory.GetItemsByType(EPlayerItemType.Character).Count;
			var selectDefenders = _bankFacade.GetDenfendersCount();
			var havailableDefenders = maxDefenders - selectDefenders;
			var max = _matchMakingFacade.BattleConfig.MaxCharactersPerTeam;
			return havailableDefenders < max ? havailableDefenders : max;
		}

		public override void OnShow()
		{
			base.OnShow();

			// Init must run first because it resolves _bankFacade and the other services used
			// below.
			Init();

			_bankFacade.ClearDefenders();

			// Each listener added here is removed in OnHide, so repeated show and hide cycles do
			// not stack handlers.
			Messaging.MessageRouter.AddListener<NewDefenderMessage>(OnNewDefenderMessageReceived);
			Messaging.MessageRouter.AddListener<DefenderRemovedMessage>(OnDefenderRemovedMessageReceived);
			Messaging.MessageRouter.AddListener<AssignConfirmationMessage>(OnAssignConfirmationReceived);
			Messaging.MessageRouter.AddListener<InventoryItemsMessage>(OnInventoryUpdate);
		}

		public override void SetData(object data)
		{
			// A value of any other type leaves _crateInfo null.
			_crateInfo = data as CrateDataInfo;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Initializes the state of the set defenders bank.
		/// </summary>
		private void Init()
		{
			// Services and the minimum are fetched only on the first call. _maxDefenders is
			// recomputed below on every call because owned and already-counted characters can
			// change between shows.
			if (!_initialized)
			{
				_locale = ServiceFactory.Instance.Resolve<LocalizationService>();
				_bankFacade = ServiceFactory.Instance.Resolve<BankFacade>();
				_assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();
				_matchMakingFacade = ServiceFactory.Instance.Resolve<Core.PepePlatform.Facade.MatchMakingFacade>();
				_inventory = ServiceFactory.Instance.Resolve<InventoryFacade>();
				_uiFlowFacade = ServiceFactory.Instance.Resolve<UiFlowFacade>();
				_minDefenders = _matchMakingFacade.BattleConfig.MinCharactersPerTeam;
				_maxDefenders = GetMaxDefenders();

				_initialized = true;
			}
			_maxDefenders = GetMaxDefenders();
			// Reset so the total stays zero when no bank is selected.
			TotalDefense.Value = 0;

			BankDataInfo _currentSelectedBank = _bankFacade.GetSelectedBank();
			if (_bankFacade.GetSelectedBank() != null)
			{
				Title.Value = _locale.Localize(GetLocalizedRegionName(_currentSelectedBank.RegionId));
				RegionColor.Value = _assetFacade.GetRegionColor(_currentSelectedBank.RegionId);
				RegionBase.Value = _assetFacade.GetBaseMeshMaterialInfoById(_currentSelectedBank.RegionId);
				RegionIcon.Value = _assetFacade.GetGameItemSetupIconById(_currentSelectedBank.RegionId, AssetFacade.EIconType.Small);

				var crate = _crateInfo.GameItem;
				CrateTier.Value = crate.TierLocKey;

				_tempHandle = _assetFacade.GetAssetFromAssetMapByType(crate.Name, crate.AssetsMap, OnCrateLoaded, EAssetType.Icon);

				// Slots without a CharacterId are cleared; the others get data only while their
				// index is below the selected bank's defender item count.
				for (int i = 0; i < _defenderEntries.Length; i++)
				{
					if (string.IsNullOrEmpty(_defenderEntries[i].CharacterId))
					{
						_defenderEntries[i].SetData(null);
						continue;
					}

					_defenderEntries[i].SetData((i < _bankFacade.GetSelectedBank().GetDefendersPlayerItemId().Count)
						? _bankFacade.GetSelectedBank().GetDefendersAttribs()
						: null);
				}

				// Sums Power over the non-null slots after they have been refreshed above.
				TotalDefense.Value = _defenderEntries
					.Where(item => item != null)
					.Sum(item => item.Power.Value);

				HasDefense.Value = _validDefenders >= _minDefenders;
			}

			// When the UI state is EndMatch, ActivateDefendPrank is set instead of ActivateDefend;
			// the two flags always hold opposite values.
			if (_uiFlowFacade.UiState == UiStateHelper.EndMatch)
			{
				ActivateDefend.Value = false;
				ActivateDefendPrank.Value = true;
			}
			else
			{
				ActivateDefend.Value = true;
				ActivateDefendPrank.Value = false;
			}
		}

		public override void OnHide()
		{
			Messaging.MessageRouter.RemoveListener<NewDefenderMessage>(OnNewDefenderMessageReceived);
			Messaging.MessageRouter.RemoveListener<DefenderRemovedMessage>(OnDefenderRemovedMessageReceived);
			Messaging.MessageRouter.RemoveListener<AssignConfirmationMessage>(OnAssignConfirmationReceived);
			Messaging.MessageRouter.RemoveListener<InventoryItemsMessage>(OnInventoryUpdate);

			// Releases the crate icon asset loaded in Init once the screen closes.
			if (_tempHandle != null)
			{
				_tempHandle.Unload();
				_tempHandle = null;
			}

			base.OnHide();
		}

		/// <summary>
		/// Load callback passed in Init; turns the loaded handle into a sprite and passes it
		/// through SafeLoadCrateSprite before binding.
		/// </summary>
		private void OnCrateLoaded(IAssetHandle obj)
		{
			var icon = _assetFacade.GetSpriteFromAssetHandle(obj);
			CrateIcon.Value = _assetFacade.SafeLoadCrateSprite(icon);
		}

		private void OnInventoryUpdate(InventoryItemsMessage obj)
		{
			// Recomputes the slot limit only when a character or building item changed; other
			// inventory updates are ignored.
			if (obj.Items.Any(i => i.Type == EPlayerItemType.Character || i.Type == EPlayerItemType.Building))
			{
				_maxDefenders = GetMaxDefenders();
			}
		}

		/// <summary>
		/// Called when a Defender Unit is removed from the list.
		/// </summary>
		private void OnDefenderRemovedMessageReceived(DefenderRemovedMessage obj)
		{
			// Clears the first active slot whose CharacterId matches the removed defender and
			// subtracts the message's Power from the total; any later matching slots are left
			// alone.
			for (var i = 0; i < _defenderEntries.Length; i++)
			{
				var defender = _defenderEntries[i];

				if (defender != null && defender.gameObject.activeSelf && defender.CharacterId == obj.Defender.GameItemId)
				{
					TotalDefense.Value -= obj.Defender.Power;

					defender.SetData(null);

					HasDefense.Value = _validDefenders >= _minDefenders;

					break;
				}
			}
		}

		/// <summary>
		/// Called when a Defender Unit is included in the list.
		/// </summary>
		private void OnNewDefenderMessageReceived(NewDefenderMessage obj)
		{
			// Fills the first empty slot below _maxDefenders and adds that slot's Power to the
			// total. When every slot in range holds a character, the message changes nothing.
			for (var i = 0; i < _maxDefenders; i++)
			{
				if (_defenderEntries[i] != null && !_defenderEntries[i].HasCharacter)
				{
					_defenderEntries[i].gameObject.SetActive(true);
					_defenderEntries[i].SetData(new DefenderButtonViewModelData { TownRaidCharacterAttribs = obj.Defender });

					TotalDefense.Value += _defenderEntries[i].Power.Value;

					HasDefense.Value = _validDefenders >= _minDefenders;

					break;
				}
			}
		}

		/// <summary>
		/// Forcing skips the slot check in CrateAssign, so the assignment goes through after
		/// confirmation.
		/// </summary>
		private void OnAssignConfirmationReceived(AssignConfirmationMessage msg)
		{
			CrateAssign(true);
		}

		private void DismissPopup()
		{
			// Clears the UI flow state before returning to the HOME state.
			_uiFlowFacade.UiState = UiStateHelper.None;
			UIManager.Instance.ChangeState("HOME");
		}

		/// <summary>
		/// Without force, and outside an active tutorial step, fewer filled slots than
		/// _maxDefenders opens CONFIRMATION_POPUP and assigns nothing. With a limit of 3 and 2
		/// filled slots, the popup opens. With 3 filled slots, or when forced, the filled slots'
		/// attributes, cast to LocalTownRaidCharAttribs, are assigned to the selected bank and the
		/// screen returns home.
		/// </summary>
		private void CrateAssign(bool force)
		{
			if (!force && _validDefenders < _maxDefenders && !TutorialManagerV2.Instance.StepActive)
			{
				UIManager.Instance.ChangeState("CONFIRMATION_POPUP");
			}
			else
			{
				// Reassign the new defender to this Bank
				_bankFacade.GetSelectedBank().AssignCrate(
					_defenderEntries
						.Where(p => p.HasCharacter)
						.Select(p => p.CharRaidAttribs as LocalTownRaidCharAttribs).ToList());

				DismissPopup();
			}
		}

		/// <summary>
		/// Returns the localized version of the CrateDropRegion.
		/// </summary>
		private string GetLocalizedRegionName(string bankRegionId)
		{
			// Looks up the region game item. If none is found, it logs an error and returns
			// string.Empty; otherwise it returns the short localized region name.
			var gameItemFacade = ServiceFactory.Instance.Resolve<GameItemFacade>();

			var giRegion = gameItemFacade.GetGameItemById(bankRegionId, GameItemType.Region);

			if (giRegion == null)
			{
				Debug.LogErrorFormat("[SetDefendersBankViewModel] giRegion is NULL! RegionId = {0}", bankRegionId);

				return string.Empty;
			}

			var localization = ServiceFactory.Instance.Resolve<LocalizationService>();
			var localizedRegion = localization.GetLocalizedShortRegionName(giRegion.Name, true);

			return localizedRegion;
		}

		#endregion

		#region Commands

		/// <summary>
		/// Defers CrateAssign(false) to the end of the current frame through
		/// EventProxy.InvokeLater.
		/// </summary>
		public void BtnDefend()
		{
			EventProxy.InvokeLater(new WaitForEndOfFrame(), () =>
			{
				CrateAssign(false);
			});
		}

		#endregion

		#endregion
	}
}
