/*
 * Sets up a generic dialog from the ActionDialogContext given to SetData. It fills the title,
 * message and button texts with localisation keys, using the serialized yes/no keys when the
 * context leaves a button key empty. It stores the confirm and toggle callbacks and shows the
 * toggle only when a toggle callback is present. Confirming disables UI layer 1 and then runs the
 * confirm callback.
 */
using System;
using Branevia.Pepe.Common.Util.UI;
using Branevia.Pepe.Common.MVVM;
using Branevia.UI.Base;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Business.UI.Common.Dialog
{
	public class ActionDialogViewModel: ViewModel
	{
		[SerializeField]
		private GameObject toggle;
		[SerializeField]
		private Toggle toggleComponent;
		[SerializeField]
		private string _yesButtonLocKey;
		[SerializeField]
		private string _noButtonLocKey;
		private Action _confirmActionCallback;
		private Action _toggleActionCallback;

		public PropertyBinding<string> TitleText;
		public PropertyBinding<string> MessageText;
		public PropertyBinding<string> CancelText;
		public PropertyBinding<string> ConfirmText;
		public PropertyBinding<bool> IsConfirmOrCancel;

		public override void SetData(object data)
		{
			ActionDialogContext context = (ActionDialogContext)data;
			IsConfirmOrCancel.Value = context.DialogueType == EActionDialogueType.ConfirmOrCancel;
			if (IsConfirmOrCancel.Value)
			{
				// Cancel text is only set for ConfirmOrCancel dialogs; other types keep the
				// previous value.
				CancelText.Value = !string.IsNullOrEmpty(context.DialogueCancelLocKey) ?context.DialogueCancelLocKey : _noButtonLocKey;
			}
			TitleText.Value = context.DialogueTitleLocKey;
			MessageText.Value = context.DialogueMessageLocKey;
			ConfirmText.Value = !string.IsNullOrEmpty(context.DialogueConfirmLocKey) ? context.DialogueConfirmLocKey : _yesButtonLocKey;
			_confirmActionCallback = context.ConfirmActionCallback;
			_toggleActionCallback = context.ToggleActionCallback;
			
			if (_toggleActionCallback != null)
			{
				toggleComponent.isOn = context.DefaultToggleIsOnValue;
				toggle.SetActive(true);
			}
			else
			{
				toggle.SetActive(false);
			}
		}

		public void ConfirmAction()
		{
			UIManager.Instance.DisableLayer(1);
			
			if (_confirmActionCallback != null)
			{
				_confirmActionCallback();
				// Cleared after running, so a second confirm before the next SetData does nothing
				// beyond disabling the layer.
				_confirmActionCallback = null;
			}
		}
		
		public void OnToggleAction()
		{
			// Unlike the confirm callback, this one is kept, so it runs on every call.
			if (_toggleActionCallback != null)
			{
				_toggleActionCallback();
			}
		}
	}
}
