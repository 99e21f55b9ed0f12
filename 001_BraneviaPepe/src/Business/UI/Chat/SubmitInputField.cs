/*
 * Extends InputField to raise onKeyboardDone with the current text when the user submits. Each
 * frame it checks the Submit button when there is no touch keyboard, and otherwise checks whether
 * the keyboard status is Done.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Branevia.Pepe.Business.UI.Chat
{

	/// <summary>
	///  Custom extension of <see cref="InputField"/>. Allows to detect Enter or Submit action.
	/// </summary>
	public class SubmitInputField : InputField
	{

		/// <summary>
		/// Serialized so listeners can be wired to the event in the Inspector.
		/// </summary>
		[SerializeField]
		private KeyboardDoneEvent _onKeyboardDone = new KeyboardDoneEvent();

		public KeyboardDoneEvent onKeyboardDone
		{
			get { return _onKeyboardDone; }
			set { _onKeyboardDone = value; }
		}

		[UsedImplicitly]
		private void Update()
		{
			if (m_Keyboard == null)
			{
				if (Input.GetButtonDown("Submit"))
				{
					_onKeyboardDone.Invoke(m_Text);
				}

			}
			else if (m_Keyboard.status == TouchScreenKeyboard.Status.Done)
			{
				_onKeyboardDone.Invoke(m_Text);
			}
		}

		[System.Serializable]
		public class KeyboardDoneEvent : UnityEvent<string>
		{
		}
	}
}
