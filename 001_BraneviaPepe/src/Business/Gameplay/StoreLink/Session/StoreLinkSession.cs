using Branevia.Pepe.Business.Gameplay.RecipeChecker;

namespace Branevia.Pepe.Business.Gameplay.StoreLink.Session {
	public class StoreLinkSession : IStoreLinkSession {
		private IPromptController _promptController;
		private IStoreController _storeController;
		private readonly EStoreElement _storeElement;

		public StoreLinkSession(EStoreElement storeElement) {
			_storeElement = storeElement;
			_storeController = null;
		}
		/// <summary>
		/// Opens the prompt: the PromptController constructor switches the UI state, whose popup
		/// reads this session from the manager, so it is called once the manager holds it.
		/// </summary>
		public void PromptStoreLink(EStoreElement storeElement) {
			_promptController = new PromptController();
		}

		public EStoreElement GetSessionType() {
			return _storeElement;
		}

		//When clicked on button to cancel popup 
		public void CancelPrompt() {
			_promptController.Cancel();
		}

		//Confirm modal and Redirect to store with a store session 
		public void ProceedToStore() {
			_storeController = _promptController.Proceed();
			// Proceed closes the prompt before the session switches layers and opens the shop.
			_storeController.StartSession(_storeElement);
		}
	
		//Return to last view on the shop, when exiting it
		public void EndStoreSession() {
			_storeController?.EndSession();
		}
	}
}
