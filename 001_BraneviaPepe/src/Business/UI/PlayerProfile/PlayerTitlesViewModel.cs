/*
 * Hosts the title picker. OnShow loads the player's titles and listens for
 * ChangePlayerTitleMessage from the items. OnChangePlayerTitle tracks the chosen id and whether it
 * differs from the current one, and confirming either sends the change or just closes. OnHide
 * returns to the profile screen and passes the owner id, so the profile reloads only after a
 * confirmed, successful change.
 */
using Branevia.Messaging;
using Branevia.Pepe.Common.MVVM.Bindings;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Common.Util.Collections;
using Branevia.Pepe.Common.Util.UI;
using Branevia.Pepe.Core.PepePlatform.Facade.PlayerProfile;
using Branevia.Pepe.Core.PepePlatform.Services.Account;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;
using System.Collections.Generic;
using Branevia.UI.Base;

namespace Branevia.Pepe.Business.UI.PlayerProfile
{
	public class PlayerTitlesViewModel : global::Branevia.Pepe.Business.UI.PlayerProfile.BaseProfileViewModel
	{
		public PropertyBinding<IEnumerable<GIPlayerTitle>> Items = new PropertyBinding<IEnumerable<GIPlayerTitle>>(default(IEnumerable<GIPlayerTitle>));
		public PropertyBinding<bool> ConfirmEnabled = new PropertyBinding<bool>(default(bool));
		
		private PlayerProfileFacade _playerProfileFacade;
		private string _selectedTitleId;
		private bool _confirmButtonPressed;
		private bool _titleChanged;

		public override void OnShow()
		{
			base.OnShow();
			
			if (_playerProfileFacade == null)
			{
				_playerProfileFacade = ServiceFactory.Instance.Resolve<PlayerProfileFacade>();
			}

			_titleChanged = false;
			List<GIPlayerTitle> titles = _playerProfileFacade.GetPlayerTitles();
			// With no titles, Items keeps its previous value and no listener is added.
			if (!titles.IsNullOrEmpty())
			{
				Items.Value = titles;
				MessageRouter.AddListener<ChangePlayerTitleMessage>(OnChangePlayerTitle);
			}
			
			ConfirmEnabled.Value = true;
			_confirmButtonPressed = false;
		}

		public override void OnHide()
		{
			base.OnHide();
			MessageRouter.RemoveListener<ChangePlayerTitleMessage>(OnChangePlayerTitle);

			string returnSource = null;
			if (_confirmButtonPressed && _titleChanged)
			{
				returnSource = AccountSystem.Instance.Owner;
			}
			
			UIManagerUtils.UnlockUI();
			UIManager.Instance.ChangeState("PLAYER_PROFILE", returnSource);
		}
		
		public void OnConfirmButtonPressed()
		{
			UIManagerUtils.LockUI(false);
			_confirmButtonPressed = true;
			ConfirmEnabled.Value = false;
			if (_titleChanged)
			{
				_playerProfileFacade.ChangeTitle(_selectedTitleId, Close, OnChangeTitleError);
			}
			else
			{
				Close();
			}
		}

		private void OnChangePlayerTitle(ChangePlayerTitleMessage message)
		{
			_selectedTitleId = message.TitleId;
			// Both ids empty counts as no change. Without this, a null account title and an empty
			// selection would compare unequal and count as a change.
			bool animationOut = string.IsNullOrEmpty(AccountSystem.Instance.TitleId) && string.IsNullOrEmpty(_selectedTitleId);
			_titleChanged = !animationOut && AccountSystem.Instance.TitleId != _selectedTitleId;
		}

		private void OnChangeTitleError()
		{
			// A failed change clears the flag so that OnHide does not make the profile reload.
			_titleChanged = false;
			Close();
		}

		private void Close()
		{
			UIManager.Instance.DisableLayer(1);
		}
	}

	public class ChangePlayerTitleMessage
	{
		/// <summary>
		/// An empty TitleId, sent when the checked item is pressed again, means no title.
		/// </summary>
		public ChangePlayerTitleMessage(string titleId)
		{
			TitleId = titleId;
		}

		public string TitleId { get; private set; }
	}
}
