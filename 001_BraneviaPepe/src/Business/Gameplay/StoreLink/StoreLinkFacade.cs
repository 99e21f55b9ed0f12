/*
 * Sits in front of StoreLinkManager and StoreFacade. It asks StoreFacade whether a payment list or
 * recipe contains store-link elements. From the first insufficient element, with Gold when there
 * is none, it chooses the session type, and it forwards prompt, confirm, cancel, end and clean
 * calls to the manager. It also keeps a home-button flag, which ExitStoreSession resets.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.RecipeChecker;
using Branevia.Pepe.Core.PepePlatform.Facade.Store;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.Recipes;
using Frictionless;
using JetBrains.Annotations;

namespace Branevia.Pepe.Business.Gameplay.StoreLink {
	public class StoreLinkFacade {
		private readonly StoreLinkManager _storeLinkManager;
		private bool _hideHomeButton;
		public StoreLinkFacade(StoreLinkManager storeLinkManager) {
			_storeLinkManager = storeLinkManager;
			
		}
		/// <summary>
		/// Both overloads resolve StoreFacade on every call instead of caching it.
		/// </summary>
		public bool NeedLinkToStore([NotNull] List<GIQuantifiedGameItemReference> storePayments) {
			StoreFacade storeFacade = ServiceFactory.Instance.Resolve<StoreFacade>();
			return storeFacade.HasStoreLinkElements(storePayments);
		}

		public bool NeedLinkToStore([NotNull]GIRecipe recipe) {
			return ServiceFactory.Instance.Resolve<StoreFacade>().HasStoreLinkElements(recipe);
		}
		
		public void ConfirmSession() {
			_storeLinkManager.EnterSession();
		}

		public void CancelSession() {
			_storeLinkManager.CancelSession();
		}

		/// <summary>
		/// GetCurrentSession returns the pending prompt session first, else the top stacked
		/// session, so an open prompt alone counts as running.
		/// </summary>
		public bool IsRunning() {
			return _storeLinkManager.GetCurrentSession() != null;
		}

		public bool ShouldHideHomeButton() {
			return _hideHomeButton;
		}

		public void SetHideHomeButton(bool hide) {
			_hideHomeButton = hide;
		}

		/// <summary>
		/// Clears the home-button flag before ending. It returns false when the manager had neither
		/// a stacked session nor a pending prompt.
		/// </summary>
		public bool ExitStoreSession() {
			_hideHomeButton = false;
			return _storeLinkManager.EndSession();
		}
		
		private EStoreElement CurrentSessionType(IList<RecipeIngredient> requiredItems) {
			var insufficientSessions = Gameplay.RecipeChecker.RecipeChecker.GetInsufficientStoreElements(requiredItems);
			// Example: if the insufficient elements are [X, Y], the session type is X; with none,
			// it is Gold.
			return insufficientSessions.Count > 0 ? insufficientSessions.First() : EStoreElement.Gold;
		}

		public void LinkToStore(EStoreElement sessionType) {
			_storeLinkManager.PromptStoreSession(sessionType);
		}
		/// <summary>
		/// Both overloads turn the payment list or recipe into required ingredients, pick the
		/// session type from them, then open the prompt through the enum overload.
		/// </summary>
		public void LinkToStore(List<GIQuantifiedGameItemReference> paymentItems) {
			var requiredItems = ServiceFactory.Instance.Resolve<StoreFacade>().GetRequiredItemsList(paymentItems);
			var sessionType = CurrentSessionType(requiredItems);
			LinkToStore(sessionType);
		}
		public void LinkToStore([NotNull] GIRecipe recipe) {
			var requiredItems = ServiceFactory.Instance.Resolve<StoreFacade>().GetRequiredItemsList(recipe);
			var sessionType = CurrentSessionType(requiredItems);
			LinkToStore(sessionType);
		}

		public EStoreElement CurrentSessionType() {
			// Falls back to Gold when no session exists, matching the default in the private
			// overload.
			return _storeLinkManager.GetCurrentSession()!=null? _storeLinkManager.GetCurrentSession().GetSessionType() : EStoreElement.Gold;
		}

		public void CleanSession() {
			_storeLinkManager.CleanSession();
		}
	}
}
