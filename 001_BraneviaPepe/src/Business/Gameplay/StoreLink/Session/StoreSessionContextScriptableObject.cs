/*
 * A Unity asset that maps each store element to a store identifier. Elements with no entry get
 * FallbackContext.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.RecipeChecker;
using UnityEngine;


namespace Branevia.Pepe.Business.Gameplay.StoreLink.Session {
	[Serializable]
	public class StoreSessionContextItem {
		public EStoreElement StoreElement;
		public EStoreIdentifier StoreIdentifier;
	}

	public class StoreSessionContextScriptableObject : ScriptableObject, IStoreSessionContextProvider {
		public List<StoreSessionContextItem> StoreContexts=new List<StoreSessionContextItem>();
		public EStoreIdentifier FallbackContext;
		Dictionary<EStoreElement, EStoreIdentifier> _contextDictionary;
		public EStoreIdentifier GetContext(EStoreElement storeElement) {
			// The dictionary is built lazily on the first call, so later edits to StoreContexts
			// are not seen. With duplicate elements, the last entry wins, because the indexer
			// overwrites earlier ones.
			if (_contextDictionary == null) {
				_contextDictionary=new Dictionary<EStoreElement, EStoreIdentifier>();
				for (int i = 0; i < StoreContexts.Count; i++) {
					var item = StoreContexts[i];
					_contextDictionary[item.StoreElement] = item.StoreIdentifier;
				}
			}
			// Example: if the list maps only Gold to A, then GetContext(Gold) returns A and any
			// other element returns FallbackContext.
			return _contextDictionary.TryGetValue(storeElement, out var storeIdentifier) ? storeIdentifier : FallbackContext;
		}
	}
}
