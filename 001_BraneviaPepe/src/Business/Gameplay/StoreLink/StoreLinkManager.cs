using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.StoreLink.Session;
using Branevia.Pepe.Business.Gameplay.RecipeChecker;
using Branevia.UI.Base;
namespace Branevia.Pepe.Business.Gameplay.StoreLink {
	public class StoreLinkManager : IStoreLinkManager {
		/// <summary>
		/// Sessions that reached the store are nested here, the newest on top; _currentSession
		/// holds only a prompt that is still open.
		/// </summary>
		private readonly Stack<IStoreLinkSession> _storeLinkStack;
		private IStoreLinkSession _currentSession;

		private const int _confirmationLayer = 1;
		public StoreLinkManager() {
			_storeLinkStack = new Stack<IStoreLinkSession>();
			
		}
		
		//Disables only the confirmation state 
		private void DisableConfirmationState () {
			UIManager.Instance.DisableLayer(_confirmationLayer);
		}
		
		//Returns the current storeLink session 
		//Should return null if there is none
		public IStoreLinkSession GetCurrentSession() {
			// An open prompt takes precedence over the session at the top of the stack.
			return 	_currentSession ?? (_storeLinkStack.Count > 0 ? _storeLinkStack.Peek() : null);
		}

		//Start a new store session
		public void EnterSession() {
			if (_currentSession == null) {
				// Nothing is pending, so just closing the confirmation layer leaves the UI
				// consistent.
				DisableConfirmationState();
				return;
			}
			_currentSession.ProceedToStore();
			// Pushed only after ProceedToStore, so the stack only holds sessions whose store
			// actually opened.
			_storeLinkStack.Push(_currentSession);
			_currentSession = null;
		}

		//Cancel only the new store link  
		public void CancelSession() {
			if (_currentSession == null) {
				DisableConfirmationState();
				return;
			}

			// Cleared before CancelPrompt, so calls made from inside cancel already see no pending
			// prompt.
			var previousSession = _currentSession;
			_currentSession = null;
			previousSession.CancelPrompt();
		}

		//Action called after exiting a storelink session. Changes the ui and close the session
		public bool EndSession() {
			IStoreLinkSession currentSession = _storeLinkStack.Count > 0 ? _storeLinkStack.Peek() : GetCurrentSession();
			// The session at the top of the stack is the one ended; an open prompt is used only
			// when no session is stacked.
			if (_storeLinkStack.Count > 0) {
				_storeLinkStack.Pop();
			}
			if (currentSession == null) {
				return false;
			}
			currentSession.EndStoreSession();
			return true;
		}

		public void CleanSession() {
			// Drops the stack without restoring UI, and leaves any open prompt in place.
			_storeLinkStack.Clear();
		}
		
		public void PromptStoreSession(EStoreElement sessionType) {
			// Replaces any unconfirmed prompt without cancelling it.
			_currentSession = new StoreLinkSession(sessionType);
			_currentSession.PromptStoreLink(sessionType);
		}
	}
}
