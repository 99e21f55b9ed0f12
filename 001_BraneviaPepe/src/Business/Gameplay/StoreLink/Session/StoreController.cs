/*
 * Runs one store visit. StartSession disables every layer except 0, maps the currency to a store
 * identifier through the loaded asset, selects that store and opens "SHOP_GENERIC" with the
 * identifier name as its context. EndSession replays the UI snapshot that came from the prompt in
 * its original order, and reselects the shop for any "SHOP_GENERIC" entry. _runningSession makes
 * both calls idempotent: a second StartSession does nothing, and so does an EndSession without a
 * started session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.RecipeChecker;
using Branevia.UI.Base;
using Branevia.UI.Base.Data;
using Frictionless;
using UnityEngine;
using EStoreIdentifier = Branevia.Pepe.Business.Gameplay.Inventory.EStoreIdentifier;
namespace Branevia.Pepe.Business.Gameplay.StoreLink.Session {
	public class StoreController : IStoreController {
		private readonly List<KeyValuePair<string, object>> _lastUiStates;
		private readonly IStoreSessionContextProvider _storeSessionProvider;
		private readonly IntegrationFacade.ShopFacade _shopFacade;

		private bool _runningSession;

		public StoreController(List<KeyValuePair<string, object>> layers) {
			_storeSessionProvider = Resources.Load<StoreSessionContextScriptableObject>("data/StoreSessionContextScriptableObject");
			// Copied, so later changes to the caller's list do not alter what RestoreLayers
			// replays.
			_lastUiStates = new List<KeyValuePair<string, object>>(layers);
			_shopFacade = ServiceFactory.Instance.Resolve<IntegrationFacade.ShopFacade>();
		}
		private void SetSessionLayers(EStoreElement currency) {
			UIManager uiManager = UIManager.Instance;
			// Several states can share a layer, so Distinct makes each layer number get disabled
			// once. Layer 0 is skipped below and stays as it is.
			var activeLayers = uiManager.PossibleStateMap.Values.Distinct().ToList();
			for (int i = 0; i < activeLayers.Count; i++) {
				var layer = activeLayers[i];
				if(layer != 0)
					uiManager.DisableLayer(layer);
			}

			EStoreIdentifier storeIdentifier = _storeSessionProvider.GetContext(currency);
			_shopFacade.SelectStore(storeIdentifier);
			
			// The enum name is stored under "context"; RestoreLayers parses it back with
			// Enum.Parse to reselect the same store.
			uiManager.ChangeState("SHOP_GENERIC",true,new UIContext{{"context",storeIdentifier.ToString()}});
		}

		private void RestoreLayers() {
			var uiManager=UIManager.Instance;
			for (int i = 0; i < _lastUiStates.Count; i++) {
				var state = _lastUiStates[i];
				//Get context if it exists
				var uiContext = state.Value as UIContext;
				// Only entries whose value is a non-empty UIContext are replayed with true. Every
				// other entry, including null values, is replayed with false.
				if (uiContext != null && uiContext.Any()) {
					if (state.Key.Equals("SHOP_GENERIC")) {
						var devidedContext = uiContext["context"];
						// Enum.Parse throws ArgumentException if the stored string is not a member
						// name of EStoreIdentifier.
						EStoreIdentifier storeIdentifier = (EStoreIdentifier)Enum.Parse(typeof(EStoreIdentifier), devidedContext);
						_shopFacade.SelectStore(storeIdentifier);
					}
					uiManager.ChangeState(state.Key, true, state.Value);
				} else {
					uiManager.ChangeState(state.Key, false, state.Value);
				}
			}
		}

		public void StartSession(EStoreElement currency) {
			if (_runningSession) return;
			_runningSession = true;
			SetSessionLayers(currency);
		}
		public void EndSession() {
			if (!_runningSession) return;
			_runningSession = false;
			RestoreLayers();
		}
	}
}
