/*
 * Every overload builds an ActionDialogContext and passes it to UIManager.ChangeState with the
 * "YES_NO_DIALOGUE" state and false as the second argument. The overloads differ only in which
 * context fields they fill. Fields left unset keep their defaults: null keys and callbacks, and a
 * toggle that starts off.
 */
using System;
using Branevia.UI.Base;

namespace Branevia.Pepe.Business.UI.Common.Dialog
{
	public static class ActionDialogHelper
	{
		/// <summary>
		/// Only this overload sets the toggle callback and the toggle's starting value, which
		/// defaults to off.
		/// </summary>
		public static void ShowToggleDialog(Action toggleActionCallback,
			   Action confirmActionCallback, 
			   EActionDialogueType dialogueType, 
		       string dialogueTitleLocKey,  //Dialogue dynamic actions
			   string dialogueMessageLocKey,
			   string btnConfirmLocKey, 
			   string btnCancelLocKey,
			   bool defaultToggleIsOnValue = false)
		{
			var ctx = new ActionDialogContext
						  {
							  ToggleActionCallback = toggleActionCallback,
							  ConfirmActionCallback = confirmActionCallback,
							  DialogueType = dialogueType,
							  DialogueTitleLocKey = dialogueTitleLocKey,
							  DialogueMessageLocKey = dialogueMessageLocKey,
							  DialogueConfirmLocKey = btnConfirmLocKey,
							  DialogueCancelLocKey = btnCancelLocKey,
							  DefaultToggleIsOnValue = defaultToggleIsOnValue
						  };

			UIManager.Instance.ChangeState("YES_NO_DIALOGUE", false,ctx);
		}

		/// <summary>
		/// Leaves ToggleActionCallback null and DefaultToggleIsOnValue false.
		/// </summary>
		public static void ShowDialog(Action confirmActionCallback, 
									   EActionDialogueType dialogueType,
			                           string dialogueTitleLocKey,  //Dialogue dynamic actions
									   string dialogueMessageLocKey,
									   string btnConfirmLocKey, 
									   string btnCancelLocKey)
		{
			var ctx = new ActionDialogContext
			{ 
				ConfirmActionCallback = confirmActionCallback,
				DialogueType = dialogueType,
				DialogueTitleLocKey = dialogueTitleLocKey,
				DialogueMessageLocKey = dialogueMessageLocKey,
				DialogueConfirmLocKey = btnConfirmLocKey,
				DialogueCancelLocKey = btnCancelLocKey
			};

			UIManager.Instance.ChangeState("YES_NO_DIALOGUE", false, ctx);
		}

		/// <summary>
		/// Both button key fields are left null.
		/// </summary>
		public static void ShowDialog(Action confirmActionCallback,
									   EActionDialogueType dialogueType,
			                           string dialogueTitleLocKey,  //Dialogue dynamic actions
									   string dialogueMessageLocKey)
		{
			var ctx = new ActionDialogContext
			{
				DialogueType = dialogueType,
				DialogueTitleLocKey = dialogueTitleLocKey,
				DialogueMessageLocKey = dialogueMessageLocKey,
				ConfirmActionCallback = confirmActionCallback
			};

			UIManager.Instance.ChangeState("YES_NO_DIALOGUE", false, ctx);
		}
	}
}
