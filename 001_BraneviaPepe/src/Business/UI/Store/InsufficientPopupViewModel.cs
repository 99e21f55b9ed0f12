/*
 * Drives the popup shown when the player lacks a store currency. It resolves the store-link
 * facade, localizes every text key once, then fills the bound title, message, icon and button text
 * from the facade's current session type. Each show refreshes that content and re-arms the
 * buttons. The first Yes or No press then confirms or cancels the session, and later presses are
 * ignored until the next show.
 */
using System;
using Branevia.Pepe.Business.Gameplay.StoreLink;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Store
{
	public class InsufficientPopupViewModel : ViewModel
	{
		private StoreLinkFacade                        _storeLinkFacade;
		/// <summary>
		/// Each of these fields starts as a localization key and is overwritten with its localized
		/// text by UpdateLocalizationTexts.
		/// </summary>
		private         string                         _gemsTitle                 = "storelink_gems_title";
		private         string                         _gemsMessage               = "storelink_gems_message";
		private         string                         _normalTicketsTitle        = "storelink_normal_tickets_title";
		private         string                         _normalTicketsMessage      = "storelink_normal_tickets_message";
		private         string                         _goldenTicketsTitle        = "storelink_golden_tickets_title";
		private         string                         _goldenTicketsMessage      = "storelink_golden_tickets_message";
		private         string                         _goldTitle                 = "storelink_gold_title";
		private         string                         _goldMessage               = "storelink_gold_message";
		private         string                         _yesButton                 = "storelink_yes_button";
		private         string                         _noButton                  = "storelink_no_button";

		/// <summary>
		/// Assigned in the Unity inspector, with one icon for each store element that SetPopupInfo
		/// handles.
		/// </summary>
		[SerializeField, UsedImplicitly]
		private Sprite _gemsIcon;

		[SerializeField, UsedImplicitly]
		private Sprite _normalTicketsIcon;

		[SerializeField, UsedImplicitly]
		private Sprite _goldenTicketsIcon;

		[SerializeField, UsedImplicitly]
		private Sprite _goldIcon;

		public PropertyBinding<string> Title;

		public PropertyBinding<string> Message;

		public PropertyBinding<Sprite> Icon;

		public PropertyBinding<string> YesButtonText;

		public PropertyBinding<string> NoButtonText;

		/// <summary>
		/// Set by the first Yes or No press so that a repeated click cannot confirm or cancel the
		/// session twice. It is cleared in OnShow.
		/// </summary>
		private bool _ignoreButtonClick = false;

		/// <summary>
		/// True only for a gem session. OnShow reads it to decide whether to fire the
		/// insufficient-gem trigger.
		/// </summary>
		public PropertyBinding<bool> IsGems;
		


		private void SetPopupInfo()
		{
			var sessionType = _storeLinkFacade.CurrentSessionType();
			// Default value
			IsGems.Value = false;

			switch (sessionType)
			{
				case Gameplay.RecipeChecker.EStoreElement.Gold:
					Title.Value    = _goldTitle;
					Message.Value  = _goldMessage;
					Icon.Value     = _goldIcon;
					break;
				case Gameplay.RecipeChecker.EStoreElement.Gem:
					Title.Value    = _gemsTitle;
					Message.Value  = _gemsMessage;
					Icon.Value     = _gemsIcon;
					IsGems.Value   = true;
					break;
				case Gameplay.RecipeChecker.EStoreElement.NormalTicket:
					Title.Value    = _normalTicketsTitle;
					Message.Value  = _normalTicketsMessage;
					Icon.Value     = _normalTicketsIcon;
					break;
				case Gameplay.RecipeChecker.EStoreElement.GoldenTicket:
					Title.Value    = _goldenTicketsTitle;
					Message.Value  = _goldenTicketsMessage;
					Icon.Value     = _goldenTicketsIcon;
					break;
				default:
					// Any session type outside these four cases stops the popup update with an
					// exception.
					throw new ArgumentOutOfRangeException();
			}
		}


		/// <summary>
		/// Replaces each key field with its localized text in place. SetPopupInfo copies these
		/// fields into the bindings, so the popup shows translated strings only if this method has
		/// run before it.
		/// </summary>
		private void UpdateLocalizationTexts()
		{
			var localization = ServiceFactory.Instance.Resolve<LocalizationService>();

			_goldTitle               = localization.Localize(_goldTitle);
			_goldMessage             = localization.Localize(_goldMessage);
			_gemsTitle               = localization.Localize(_gemsTitle);
			_gemsMessage             = localization.Localize(_gemsMessage);
			_normalTicketsTitle      = localization.Localize(_normalTicketsTitle);
			_normalTicketsMessage    = localization.Localize(_normalTicketsMessage);
			_goldenTicketsTitle      = localization.Localize(_goldenTicketsTitle);
			_goldenTicketsMessage    = localization.Localize(_goldenTicketsMessage);
			_yesButton               = localization.Localize(_yesButton);
			_noButton                = localization.Localize(_noButton);

			YesButtonText.Value = _yesButton;
			NoButtonText.Value  = _noButton;
		}

		public override void OnUiInitialized()
		{

			// Resolved before SetPopupInfo runs, because that method reads the current session
			// type from the facade.
			_storeLinkFacade    = ServiceFactory.Instance.Resolve<StoreLinkFacade>();

			UpdateLocalizationTexts();
			SetPopupInfo();
		}

		public override void OnShow()
		{
			base.OnShow();
			_ignoreButtonClick = false;
			// Recomputed on every show so that the content matches the session type the facade
			// reports at that moment.
			SetPopupInfo();
			if (IsGems.Value)
			{
				LeanplumInterstitial.Trigger(LeanplumInterstitial.LeanplumInterstitialTrigger.InsufficientGem, null);
			}
		}

		public void YesButton()
		{
			if (_ignoreButtonClick)
				return;

			_ignoreButtonClick = true;
			_storeLinkFacade.ConfirmSession();
		}

		public void NoButton()
		{
			if (_ignoreButtonClick)
				return;

			_ignoreButtonClick = true;
			_storeLinkFacade.CancelSession();
		}
	}
}
