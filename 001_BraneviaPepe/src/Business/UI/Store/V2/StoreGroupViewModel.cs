/*
 * Keeps a store screen's tab strip and product cards in step with data pulled from StoreFacade,
 * and picks for each rebuild whether to redraw nothing, instantly or with a fade. Showing,
 * transitions, tab clicks and relevant inventory messages all lead into UpdateTabsAndCards. That
 * method fills the "new" lists, compares them with the "current" lists, and swaps each pair when a
 * redraw is needed. The selected store id is shared state: a context given through SetData can
 * override it once, and otherwise it carries across transitions. Inventory messages only raise a
 * flag, and the refresh then runs in Update on a later frame.
 */
using System;
using System.Collections.Generic;
using Branevia.DataStructures;
using Branevia.Messaging;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade.Store;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.Inventory.LiveOps;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Common.MVVM;
using Branevia.UI.Base.Data;
using Branevia.Util;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Store.V2
{
	public sealed class StoreGroupViewModel : ViewModel
	{
		/// <summary>
		/// Both facades are resolved from ServiceFactory only on the first Value access, not in the
		/// constructor.
		/// </summary>
		private readonly LazyObject<StoreFacade> _storeFacade;
		private readonly LazyObject<ShopFacade>  _shopFacade;
		/// <summary>
		/// Set by SetData or ResetData, read once by HandleContext and then cleared, so a given
		/// context picks the store a single time.
		/// </summary>
		private          UIContext               _context;
		private          string                  _selectedStoreId;
		/// <summary>
		/// Many inventory messages within one frame collapse into one refresh, which Update runs
		/// once frameCount has moved past _refreshFrameRequest.
		/// </summary>
		private          bool                    _refreshStoreNextFrame;
		private          int                     _refreshFrameRequest;

		[SerializeField, UsedImplicitly] private StoreTabGroupViewModel  _storeTabsViewModel;
		[SerializeField, UsedImplicitly] private StoreCardGroupViewModel _storeCardsViewModel;

		/// <summary>
		/// Each tab and product pair works as a double buffer: "new" lists are scratch space for
		/// fetched data, and "current" lists are what the child view models were last given.
		/// </summary>
		private List<StoreViewData> _newStoreTabs;
		private List<StoreViewData> _currentStoreTabs;

		private List<StoreProductViewData> _newStoreProducts;
		private List<StoreProductViewData> _currentStoreProducts;

		private StoreGroupViewModel()
		{
			_storeFacade = new LazyObject<StoreFacade>(ServiceFactory.Instance.Resolve<StoreFacade>);
			_shopFacade  = new LazyObject<ShopFacade>(ServiceFactory.Instance.Resolve<ShopFacade>);

			_newStoreTabs     = new List<StoreViewData>(8);
			_currentStoreTabs = new List<StoreViewData>(8);

			_newStoreProducts     = new List<StoreProductViewData>(16);
			_currentStoreProducts = new List<StoreProductViewData>(16);
		}

		public override void OnShow()
		{
			base.OnShow();

			// Emptying the current lists makes both comparisons below return Instant. With no
			// context, the selection becomes null, so the first tab is chosen.
			ClearLists();
			HandleContext(null);
			UpdateTabsAndCards(_selectedStoreId, EDataRefreshType.Instant, EDataRefreshType.Instant, true);
			// The listener is added after the first build and removed in OnHide, so messages are
			// handled only while shown.
			MessageRouter.AddListener<InventoryItemsMessage>(OnInventoryItemsMessage);
		}

		public override void OnHide()
		{
			base.OnHide();

			ClearLists();
			MessageRouter.RemoveListener<InventoryItemsMessage>(OnInventoryItemsMessage);
		}

		public override void OnTransition()
		{
			base.OnTransition();

			// A transition keeps the current store unless a pending context names another.
			// Minimums of None mean only changed data is redrawn.
			HandleContext(_selectedStoreId);
			UpdateTabsAndCards(_selectedStoreId, EDataRefreshType.None, EDataRefreshType.None, true);
		}

		public override void SetData(object data)
		{
			_context = data as UIContext;
		}

		public override void ResetData(object data)
		{
			_context = data as UIContext;
		}

		private void Update()
		{
			if (_refreshStoreNextFrame && Time.frameCount > _refreshFrameRequest)
			{
				_refreshStoreNextFrame = false;
				UpdateTabsAndCards(_selectedStoreId, EDataRefreshType.None, EDataRefreshType.None, false);
			}
		}

		private void HandleContext(string defaultStore)
		{
			if (_context != null)
			{
				string bundleLabel = _context["context"];
				// Enum.Parse throws when the "context" entry does not name an EStoreIdentifier
				// member.
				var storeId = (EStoreIdentifier) Enum.Parse(typeof(EStoreIdentifier), bundleLabel);
				_selectedStoreId = _shopFacade.Value.GetStorePlayerItemId(storeId);
				_context         = null;
			}
			else
			{
				_selectedStoreId = defaultStore;
			}
		}

		private void ClearLists()
		{
			// Handlers are detached from both lists before clearing, so dropped StoreViewData
			// objects no longer call SelectStore.
			UnsubscribeFromStoreClickEvent(_currentStoreTabs, SelectStore);
			UnsubscribeFromStoreClickEvent(_newStoreTabs,     SelectStore);

			_newStoreTabs.Clear();
			_newStoreProducts.Clear();

			_currentStoreTabs.Clear();
			_currentStoreProducts.Clear();
		}

		private void OnInventoryItemsMessage(InventoryItemsMessage inventoryItemsMessage)
		{
			var items = inventoryItemsMessage.Items;
			for (int i = 0; i < items.Count; ++i)
			{
				PlayerItem item = items[i];
				// One matching item is enough, so the loop breaks on the first match.
				bool       shouldRefreshStore = item is PlayerItemStore ||
				                                item is PlayerItemStoreOfferEvent ||
				                                item is PlayerItemPaymentCounter ||
				                                item.Type == EPlayerItemType.Currency ||
				                                item.Type == EPlayerItemType.Token ||
				                                item.Type == EPlayerItemType.Material ||
				                                item.Type == EPlayerItemType.Potion ||
				                                item.Type == EPlayerItemType.CharacterPiece;

				if (!shouldRefreshStore)
				{
					continue;
				}

				_refreshStoreNextFrame = true;
				_refreshFrameRequest   = Time.frameCount;
				break;
			}
		}

		private void UpdateTabsAndCards(string targetStoreId, EDataRefreshType minimumTabRefreshType, EDataRefreshType minimumCardRefreshType,
		                                bool resetScrollRect)
		{
			_newStoreTabs.Clear();
			_newStoreProducts.Clear();

			// Fetch new data
			_storeFacade.Value.GetStoreTabList(_newStoreTabs);

			// A missing or unknown id falls back to the first tab. With no tabs, targetStoreId
			// stays as passed, possibly null.
			if (targetStoreId == null || !ExistsStoreWithId(_newStoreTabs, targetStoreId))
			{
				if (_newStoreTabs.Count > 0)
				{
					targetStoreId = _newStoreTabs[0].StoreId;
				}
			}

			// NotifyStoreIsOpening fires only when the selection actually changes.
			if (_selectedStoreId != targetStoreId)
			{
				_storeFacade.Value.NotifyStoreIsOpening(targetStoreId);
				_selectedStoreId = targetStoreId;
			}

			_shopFacade.Value.SelectStore(_selectedStoreId);
			_storeFacade.Value.GetStoreProductList(_selectedStoreId, _newStoreProducts);

			// The minimums only raise the result, by enum order. For example, a tab click passes
			// None for tabs and FadeOut for cards, so cards always fade while tabs redraw only if
			// their data differs.
			EDataRefreshType tabDataRefreshType = _currentStoreTabs.Count == 0
				? EDataRefreshType.Instant
				: GetRefreshType(_currentStoreTabs, _newStoreTabs);

			if (minimumTabRefreshType > tabDataRefreshType)
			{
				tabDataRefreshType = minimumTabRefreshType;
			}

			EDataRefreshType cardDataRefreshType = _currentStoreProducts.Count == 0
				? EDataRefreshType.Instant
				: GetRefreshType(_currentStoreProducts, _newStoreProducts);

			if (minimumCardRefreshType > cardDataRefreshType)
			{
				cardDataRefreshType = minimumCardRefreshType;
			}

			// Update visuals
			if (tabDataRefreshType != EDataRefreshType.None)
			{
				// Click handlers move from the outgoing tabs to the incoming ones before the swap,
				// so only displayed tabs are wired.
				UnsubscribeFromStoreClickEvent(_currentStoreTabs, SelectStore);
				SubscribeToStoreClickEvent(_newStoreTabs,         SelectStore);

				// After the swap, _newStoreTabs holds the old tabs and is cleared at the start of
				// the next call.
				Swap(ref _currentStoreTabs, ref _newStoreTabs);
				_storeTabsViewModel.SetStoreTabs(_currentStoreTabs, tabDataRefreshType == EDataRefreshType.FadeOut);
			}

			if (cardDataRefreshType != EDataRefreshType.None)
			{
				Swap(ref _currentStoreProducts, ref _newStoreProducts);
				_storeCardsViewModel.SetStoreCards(_currentStoreProducts,
				                                   cardDataRefreshType == EDataRefreshType.FadeOut,
				                                   resetScrollRect);
			}

			// Selecting the tab is prevented because of the deactivation above in the same frame
			// Calling this method next frame guarantees it's toggled, also updating all visible CTA buttons
			EventProxy.InvokeNextFrame(() => _storeTabsViewModel.ToggleStoreTab(_selectedStoreId));
		}

		/// <summary>
		/// Removing a handler that was never added leaves the delegate unchanged, so calling this
		/// on either list is harmless.
		/// </summary>
		private static void UnsubscribeFromStoreClickEvent(IList<StoreViewData> list, StoreViewEventHandler handler)
		{
			int count = list.Count;

			for (int i = 0; i < count; i++)
			{
				list[i].StoreClicked -= handler;
			}
		}

		private static void SubscribeToStoreClickEvent(IList<StoreViewData> list, StoreViewEventHandler handler)
		{
			int count = list.Count;

			for (int i = 0; i < count; i++)
			{
				list[i].StoreClicked += handler;
			}
		}

		private void SelectStore(object sender, StoreViewEventArgs e)
		{
			SelectStore(e.StoreId);
		}

		private void SelectStore(string storeId)
		{
			// Clicking the tab that is already selected does nothing.
			if (!string.Equals(_selectedStoreId, storeId))
			{
				UpdateTabsAndCards(storeId, EDataRefreshType.None, EDataRefreshType.FadeOut, true);
			}
		}

		/// <summary>
		/// Matches by ordinal comparison, so ids that differ only in case count as different
		/// stores.
		/// </summary>
		private static bool ExistsStoreWithId(IList<StoreViewData> storeList, string storeId)
		{
			int count = storeList.Count;

			for (int i = 0; i < count; i++)
			{
				if (string.Equals(storeList[i].StoreId, storeId, StringComparison.Ordinal))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// A count mismatch forces FadeOut. Otherwise items are compared by index, and the highest
		/// CompareWith result in enum order wins, so one changed item decides for the whole list.
		/// Two empty lists give None.
		/// </summary>
		private static EDataRefreshType GetRefreshType<T>(IList<T> current, IList<T> updated)
			where T : IGenericResultComparer<T, EDataRefreshType>
		{
			int currentCount = current.Count;
			if (currentCount != updated.Count)
			{
				// Total rebuild from one set to the other
				return EDataRefreshType.FadeOut;
			}

			// Check if product data requires total rebuild, but not total reload
			var result = EDataRefreshType.None;

			for (int i = 0; i < currentCount; i++)
			{
				EDataRefreshType itemResult = current[i].CompareWith(updated[i]);
				if (result < itemResult)
				{
					result = itemResult;
				}
			}

			return result;
		}

		/// <summary>
		/// Exchanges the list references, not their contents.
		/// </summary>
		private static void Swap<T>(ref T x, ref T y)
		{
			T tmp = x;
			x = y;
			y = tmp;
		}
	}
}
