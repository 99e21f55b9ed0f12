/*
 * Bank slot view in the crate reward popup. SetData unpacks BankCardData, passes its bank data to
 * the base and keeps the card for its crate. Assigning calls the card's CallCrate and, on success,
 * sets the icon and marks the slot used; it also asks the delivery system for a crate when none is
 * pending and matchmaking is idle. Both open methods wrap the base version and then let the card
 * open the crate.
 */
using System;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.UI.Base;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;
using Branevia.Pepe.Core.PepePlatform.Model;

namespace Branevia.Pepe.Business.UI.Gacha.Rewards
{
	public class CratePopupItemViewModel : Bank.BankViewModel
	{
		[SerializeField, UsedImplicitly] private Transform _crateTargetTransform;

		public PropertyBinding<bool> ChooseDefendBankTutorialBinding;

		private BankCardData _popupData;
		private MatchMakingFacade _match;

		public CratePopupItemViewModel() { }

		public override void OnShow()
		{
			base.OnShow();
			Init();
		}

		private void Init()
		{
			if (_popupData == null || _popupData.CrateItem == null)
			{
				// With no crate in the popup data, the assign button is made non-interactive.
				AssignButtonInteract.Value = false;
			}
			_match = ServiceFactory.Instance.Resolve<MatchMakingFacade>();
		}

		public override void SetData(object data)
		{
			_popupData = data as BankCardData;
			// Data that is not a BankCardData reaches the base unchanged.
			base.SetData(_popupData != null ? _popupData.BankData : data);
		}

		public override void AssignCrate()
		{
			if (_crateTargetTransform != null && _popupData != null && _popupData.CrateItem != null)
			{
				if (_popupData.CallCrate(_crateTargetTransform))
				{
					CrateIcon.Value = _assets.GetGameItemSetupIconById(_popupData.CrateItem.Id);
					BankSlotFree.Value = false;
					CrateFacade crate = ServiceFactory.Instance.Resolve<CrateFacade>();
					if (crate.NewCrate == null && _match.Status == EMatchmakingStatus.Idle)
					{
						crate.GetFromDeliverySystem();
					}
					base.AssignCrate();
				}
			}
			else
			{
				// Without a target, popup data or crate, assigning falls back to the base
				// behaviour.
				base.AssignCrate();
			}
		}

		public override bool OpenCrate()
		{
			return OpenCrate(base.OpenCrate);
		}

		public override bool OpenInstantCrate()
		{
			return OpenCrate(base.OpenInstantCrate);
		}

		private bool OpenCrate(Func<bool> OpenMethod)
		{
			bool opened = false;
			try
			{
				// Short-circuiting means the card's OpenCrate runs only when the base open
				// succeeded and popup data exists.
				opened = OpenMethod() && _popupData != null && _popupData.OpenCrate(_crate.GameItem);
			}
			catch (NullReferenceException e)
			{
				// A null reference while opening switches the UI to the CITY_BUILDER state, logs
				// the exception and returns false.
				UIManager.Instance.ChangeState("CITY_BUILDER");
				Branevia.Util.DebugLog.Exception(e);
			}

			return opened;
		}
	}
}
