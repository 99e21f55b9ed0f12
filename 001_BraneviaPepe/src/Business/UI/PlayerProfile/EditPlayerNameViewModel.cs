/*
 * Drives the rename popup. Each show requests the name-edit config, and UpdatePopupInfo works out
 * from it whether editing is still allowed, the reset countdown and the gem cost. Typing goes
 * through PlayerNameChanged, which decides whether the confirm button is enabled. Confirming
 * either opens the gem store or sends the purchase, and the result closes the popup back to the
 * profile screen. _nameChanged links these steps: it blocks a second confirm, makes the profile
 * reload and makes OnHide raise PlayerNameMessage.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.RecipeChecker;
using Branevia.Pepe.Business.Gameplay.StoreLink;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM.Bindings;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Common.Util.UI;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.PlayerProfile;
using Branevia.Pepe.Core.PepePlatform.Services.Account;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.PlayerProfile;
using Frictionless;
using Pepe.Client.Services.Transport.Name;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Branevia.UI.Base;

namespace Branevia.Pepe.Business.UI.PlayerProfile
{
	public class EditPlayerNameViewModel : global::Branevia.Pepe.Common.MVVM.ViewModel
	{
		public PropertyBinding<bool> Loading = new PropertyBinding<bool>(false);
		public PropertyBinding<bool> ConfirmVisible = new PropertyBinding<bool>(false);
		public PropertyBinding<bool> ConfirmEnabled = new PropertyBinding<bool>(false);
		public PropertyBinding<bool> EditEnabled = new PropertyBinding<bool>(false);
		public PropertyBinding<bool> IsFree = new PropertyBinding<bool>(false);
		public PropertyBinding<bool> LimitExceeded = new PropertyBinding<bool>(false);
		public PropertyBinding<bool> HasTimer = new PropertyBinding<bool>(false);
		public PropertyBinding<string> Name = new PropertyBinding<string>(null);
		public PropertyBinding<string> TimeToReset = new PropertyBinding<string>(null);
		public PropertyBinding<int> CostAmount = new PropertyBinding<int>(0);
		
		private LocalizationService _locale;
		private PlayerProfileFacade _playerProfileFacade;
		private GlobalTimeFacade _globalTimeFacade;
		private AutomaticClockHelper _clock;
		/// <summary>
		/// Set only by a successful rename and cleared by every Refresh.
		/// </summary>
		private bool _nameChanged;
		private bool _initialized;
		
		public override void OnShow()
		{
			base.OnShow();
			if (!_initialized)
			{
				_locale = ServiceFactory.Instance.Resolve<LocalizationService>();
				_playerProfileFacade = ServiceFactory.Instance.Resolve<PlayerProfileFacade>();
				_globalTimeFacade = ServiceFactory.Instance.Resolve<GlobalTimeFacade>();
				Name.Value = AccountSystem.Instance.Name;
				_initialized = true;
			}
			Refresh();
		}

		public override void OnHide()
		{
			base.OnHide();
			DisposeClock();
			if (_nameChanged)
			{
				MessageRouter.RaiseMessage(new PlayerNameMessage());
			}
			UIManagerUtils.UnlockUI();
		}
		
		public void ClosePopup()
		{
			Name.Value = AccountSystem.Instance.Name;
			// A non-null source makes the profile screen reload its data; with null it only
			// refreshes its title badge.
			object sourceData = _nameChanged ? AccountSystem.Instance.Owner : null;
			UIManager.Instance.ChangeState("PLAYER_PROFILE", sourceData);
		}
		
		//=====LIFECYCLE=====
		
		private void OnDestroy()
		{
			DisposeClock();
		}
		
		private void DisposeClock()
		{
			if (_clock == null)
			{
				return;
			}
			_clock.Dispose();
			_clock = null;
		}

		private void Refresh()
		{
			_nameChanged = false;
			ConfirmEnabled.Value = false;
			Loading.Value = true;
			_playerProfileFacade.GetNameEditConfig(UpdatePopupInfo, OnGetConfigError);
		}
		
		private void OnGetConfigError()
		{
			ConfirmVisible.Value = false;
			EditEnabled.Value = false;
			Loading.Value = false;
			UIManager.Instance.DisableLayer(1);
		}

		public void UpdatePopupInfo(PlayerNameConfig config)
		{
			// Example: 3 changes used of 3 allowed sets LimitExceeded, hides confirm and disables
			// editing.
			bool limitExceeded = config.CurrentNameChanges >= config.AllowedNameChanges;
			LimitExceeded.Value = limitExceeded;
			ConfirmVisible.Value = !limitExceeded;
			EditEnabled.Value = !limitExceeded;
			Loading.Value = false;
			UpdateConfirmButton();

			// The previous countdown is stopped first, so repeated refreshes leave at most one
			// clock.
			DisposeClock();
			if (limitExceeded)
			{
				HasTimer.Value = config.ResetPeriod != 0L;
				if (HasTimer.Value) //only if period of time is big enough (we will never update the text with a rounded zero)
				{
					// The extra second covers the server's millisecond precision; a reset time
					// already past by more than a second starts no countdown.
					float remainingTime = _globalTimeFacade.GetDifferenceInSeconds(config.TimeToReset) + 1; // workaround to server time with millisecond precision;
					if (remainingTime >= 0)
					{
						TimeToReset.Value = TimeFormat.FormatTime(Mathf.CeilToInt(remainingTime), _locale);
						// Refresh is handed to the clock as its callback, so the clock can request
						// the config again.
						_clock = new AutomaticClockHelper(TimeToReset, Refresh, null);
						_clock.SetRemainingTime(remainingTime);
						_clock.Start();
					}
				}
			}

			// A null cost hides confirm; an empty list or a first entry of 0 counts as free.
			// Example: one entry of 50 gives IsFree false and CostAmount 50. Only the first
			// entry's amount is used.
			List<GIQuantifiedGameItemReference> cost = config.GetCurrentChangeCost();
			if (cost == null)
			{
				ConfirmVisible.Value = false;
				return;
			}

			IsFree.Value = cost.Count == 0 || cost[0].Amount == 0;
			CostAmount.Value = IsFree.Value ? 0 : cost[0].Amount;
		}

		private void UpdateConfirmButton()
		{
			// Enabled only before a successful rename, for a name of at least two characters that
			// differs from the account name; "A" or the current name keep it disabled.
			ConfirmEnabled.Value = !_nameChanged
								&& !string.IsNullOrEmpty(Name.Value)
								&& Name.Value.Length > 1
								&& AccountSystem.Instance.Name != Name.Value;
		}

		public void PlayerNameChanged(string value)
		{
			Name.Value = value;
			UpdateConfirmButton();
		}

		public void OnConfirmButtonPressed()
		{
			int playerGems = ServiceFactory.Instance.Resolve<InventoryFacade>().Currency.Gem;
			// Example: a cost of 50 with 30 gems opens the gem store and sends nothing.
			if (CostAmount.Value > playerGems)
			{
				ServiceFactory.Instance.Resolve<StoreLinkFacade>().LinkToStore(EStoreElement.Gem);
			}
			else
			{
				// The UI is locked and confirm disabled until OnConfirmResult runs, so a second
				// purchase request can't be sent meanwhile.
				UIManagerUtils.LockUI(false);
				ConfirmEnabled.Value = false;
				_playerProfileFacade.BuyChangePlayerName(Name.Value, OnConfirmResult);
			}
		}

		private void OnConfirmResult(TEChangeNameResult result, string requestedName)
		{
			UIManagerUtils.UnlockUI();
			// Any other result leaves _nameChanged false, so the popup still closes but the
			// profile is not reloaded.
			if (result == TEChangeNameResult.CHANGE_NAME_SUCCESS)
			{
				_nameChanged = true;
				Name.Value = requestedName;
			}
			ClosePopup();
		}
	}
}
