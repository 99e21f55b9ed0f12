/*
 * Takes a snapshot of the current UI when the prompt opens, then switches the UI to
 * "INSUFFICIENT_GEMS". Cancel either returns to the state that was on layer 1, one frame later, or
 * just disables layer 1 when there was none. Proceed disables layer 1 and gives the snapshot to a
 * new StoreController, which replays it when the store session ends.
 */
using System.Collections;
using System.Collections.Generic;
using Branevia.UI.Base;
using Branevia.UI.Base.Data;
using Branevia.Util;
namespace Branevia.Pepe.Business.Gameplay.StoreLink.Session {
	public class PromptController : IPromptController {
		private const int _confirmationLayer = 1;
		
		private readonly string _previousState;
		private readonly List<KeyValuePair<string, object>> _currentStates;

		public PromptController() {
			 // Picks the current state that sits on the confirmation layer. If none does, the
			 // result is empty and RestoreState only disables the layer.
			 _previousState = UIManager.Instance.CurrentStates.Find(i => UIManager.Instance.PossibleStateMap[i] == _confirmationLayer);
			 
			 // Copied before ChangeState, so the snapshot holds the layers as they were before the
			 // prompt opened.
			 _currentStates = new List<KeyValuePair<string, object>>(UIManager.Instance.CurrentStateContextMap);
            UIManager.Instance.ChangeState("INSUFFICIENT_GEMS");
		}
		private void RestoreState() {
			if (string.IsNullOrEmpty(_previousState)) {
				DisableConfirmationState();
				return;
			}
			EventProxy.StartCoroutine(ChangeStateCoroutine());
		}

		private IEnumerator ChangeStateCoroutine() {
			// Yielding null in a Unity coroutine delays the switch back to the previous state by
			// one frame.
			yield return null;
			UIManager.Instance.ChangeState(_previousState);
		}
		
		public void DisableConfirmationState () {
			UIManager.Instance.DisableLayer(_confirmationLayer);
		}


		public void Cancel() {
			RestoreState();
		}

		public IStoreController Proceed() {
			DisableConfirmationState();
			return new StoreController(_currentStates);
		}
	}
}
