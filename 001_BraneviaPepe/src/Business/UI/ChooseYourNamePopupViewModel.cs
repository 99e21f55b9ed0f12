/*
 * Popup for choosing a player name. OnShow loads the current account name, and the confirm action
 * is enabled only for names of two or more characters. Confirm trims the name and sends the change
 * request, then at the end of the frame disables confirming and UI layer 1. The request callback
 * raises PlayerNameMessage and clears _requested, which blocks repeat submissions until then.
 */
using System.Collections;
using Branevia.Messaging;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM.Bindings;
using Branevia.Pepe.Core.PepePlatform.Services.Account;
using Branevia.UI.Base;
using UnityEngine;

namespace Branevia.Pepe.Business.UI
{
	public class ChooseYourNamePopupViewModel : ViewModel
	{
		public PropertyBinding<string> PlayerName;
		public PropertyBinding<bool> CanChange;

		private bool _requested = false;

		public override void OnShow()
		{
			base.OnShow();
			NameInit();
		}

		private void NameInit()
		{
			PlayerName.Value = AccountSystem.Instance.Name;
			PlayerNameChanged(PlayerName.Value);
		}

		public void PlayerNameChanged(string currentText)
		{
			// "a" gives false and "ab" gives true.
			CanChange.Value = !string.IsNullOrEmpty(currentText) && currentText.Length > 1;
		}

		public void Confirm()
		{
			if (!_requested)
			{
				_requested = true;
				//Make sure players with spaces can only have non space prefix and sufix
				PlayerName.Value = Pepe.Common.MVVM.Bindings.InputFieldBinding.SafeTrim(PlayerName.Value);
				AccountSystem.Instance.ChangePlayerName(PlayerName.Value, response =>
				{
					MessageRouter.RaiseMessage<PlayerNameMessage>(new PlayerNameMessage());
					_requested = false;
				});
				StartCoroutine(AtEndOfFrame());
			}
		}

		private IEnumerator AtEndOfFrame()
		{
			yield return new WaitForEndOfFrame();
			CanChange.Value = false;
			UIManager.Instance.DisableLayer(1);
		}
	}
}
