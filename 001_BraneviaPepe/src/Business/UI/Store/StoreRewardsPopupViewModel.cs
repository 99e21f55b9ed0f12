/*
 * Shows a popup that reveals reward cards one at a time. OnShow takes one of two paths: when
 * SetData supplied a RewardDropContext, its title and drop list are shown at once; otherwise the
 * title comes from the store's current product and the drops arrive later in a RewardDropMessage.
 * Each drop list passes through RewardInjection, then SetupRewardDrop fetches a card per reward
 * from a regular or rare pool, and the DropRewards coroutine activates the cards in order while
 * Update holds the scroll view at its right end. SetPrizesInactive returns cards to their pools
 * and destroys the grid points cloned for lists longer than five.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Business.UI.Gacha.Rewards;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.Store;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.UI.Base;
using Branevia.Util;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Branevia.Pepe.Business.UI.Store
{
    // ViewState.STORE_REWARDS_POPUP
    public class StoreRewardsPopupViewModel : ViewModel
    {
        /// <summary>
        /// Layer index passed to UIManager.DisableLayer to close this popup, both from Close and
        /// when leaving an error or maintenance state.
        /// </summary>
        private const int _popupLayer = 1;

        [SerializeField]
        [UsedImplicitly]
        private GameObject _itemPrefab;

        [SerializeField]
        [UsedImplicitly]
        private GameObject _rareItemPrefab;

        [SerializeField]
        [UsedImplicitly]
        private RectTransform _scrollableRewardsElement;

        /// <summary>
        /// Fixed grid points used when a drop list has five or fewer rewards. It must hold at least
        /// as many entries as such a list, since SetupItemDrop indexes it by reward position. Its
        /// length is also the size argument given to both pools.
        /// </summary>
        [SerializeField]
        [UsedImplicitly]
        private RectTransform[] _rewardGridUnder5;

        [Header("Rewards")]
        [SerializeField]
        private float _dropInterval = 0.5f;

        [Header("AnimatorTriggers")]
        [SerializeField]
        [UsedImplicitly]
        private string _showCollectTrigger = "show_collect";

        [SerializeField]
        [UsedImplicitly]
        private string _showItemsTrigger = "show_items";

        public PropertyBinding<string> TextTopTitle;
        /// <summary>
        /// Grid points for the list being shown: either _rewardGridUnder5 itself or a new array of
        /// clones, one per reward.
        /// </summary>
        private RectTransform[] _targetRewardGrid;

        /// <summary>
        /// Cards fetched for the current list, in reward order. DropRewards reveals them by index,
        /// and SetPrizesInactive empties the list.
        /// </summary>
        private List<CrateRewardItemViewModel> _activePrizes;
        private ObjectPool<CrateRewardItemViewModel> _prizePool;
        private ObjectPool<CrateRewardItemViewModel> _rarePrizePool;
        private UnityEngine.UI.ScrollRect _scrollRect;
        private Animator _prefabAnim;
        private bool _initialized;
        /// <summary>
        /// Index of the next card DropRewards will reveal. Update pins the scroll view only while
        /// this is below _activePrizes.Count.
        /// </summary>
        private int _currentIndex;
        /// <summary>
        /// Set by SetData. When it is null, OnShow takes the store-product path and waits for a
        /// RewardDropMessage.
        /// </summary>
        private RewardDropContext _contextDropMessage;
        private RewardInjection _rewardInjection;
        private AssetFacade _assetFacade;

        public override void SetData(object data)
        {
            base.SetData(data);
            // Any data that is not a RewardDropContext leaves this null.
            _contextDropMessage = data as RewardDropContext;
        }

        protected override void Awake()
        {
            base.Awake();
            _prefabAnim = GetComponent<Animator>();
            // GetComponentInParent also checks the element's own object. The ScrollRect found here
            // is the one Update moves.
            _scrollRect = _scrollableRewardsElement.GetComponentInParent<ScrollRect>();
        }

        public override void OnShow()
        {
            // Creates the list and pools on the first showing only. SetPrizesInactive, on the next
            // line, needs _activePrizes to exist.
            Initialize();

            base.OnShow();

            SetPrizesInactive();

            // We will spawn the rewards
            if (_contextDropMessage != null)
            {
                // An empty or missing title key gives an empty title instead of a localized one.
                TextTopTitle.Value = string.IsNullOrEmpty(_contextDropMessage.LocalizedTitleKey)
                    ? string.Empty
                    : ServiceFactory.Instance.Resolve<LocalizationService>().Localize(_contextDropMessage.LocalizedTitleKey);

                ShowRewardDropList(_contextDropMessage.RewardId, _contextDropMessage.DropList);
            }
            else
            {
                var storeFacade = ServiceFactory.Instance.Resolve<StoreFacade>();
                var product = storeFacade.CurrentProduct;

                var title = string.Empty;

                // The title falls back in order: ProductTitle, then the key LocalizationFacade
                // builds for the product with "TITLE", then product.Name. With no current product,
                // the empty string is passed to Localize.
                if (product != null)
                {
                    title = product.ProductTitle;
                    if (string.IsNullOrEmpty(title))
                    {
                        if (_assetFacade == null)
                        {
                            _assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();
                        }

                        title = LocalizationFacade.GetLocalizationKey(
                            product,
                            "TITLE",
                            _assetFacade,
                            EAssetType.TitleKey);
                    }

                    if (string.IsNullOrEmpty(title))
                    {
                        title = product.Name;
                    }
                }

                TextTopTitle.Value = ServiceFactory.Instance.Resolve<LocalizationService>().Localize(title);

                // Only this path listens for drops. OnHide removes the listener under the same
                // null-context check.
                MessageRouter.AddListener<RewardDropMessage>(OnRewardDropMessage);
            }

            UIManager.Instance.OnAfterViewStateChange += OnAfterViewStateChange;
        }

        private void Initialize()
        {
            // The guard makes repeated showings reuse the same pools and list.
            if (!_initialized)
            {
                _initialized = true;
                _activePrizes = new List<CrateRewardItemViewModel>();

                _prizePool = new ObjectPool<CrateRewardItemViewModel>(
                    () => CreatePoolItem(_itemPrefab),
                    FetchPoolItem,
                    RecyclePoolItem,
                    _rewardGridUnder5.Length);

                _rarePrizePool = new ObjectPool<CrateRewardItemViewModel>(
                    () => CreatePoolItem(_rareItemPrefab),
                    FetchPoolItem,
                    RecyclePoolItem,
                    _rewardGridUnder5.Length);
            }
        }

        public override void OnHide()
        {
            UIManager.Instance.OnAfterViewStateChange -= OnAfterViewStateChange;

            // Mirrors OnShow, since the listener exists only when there was no context. Clearing
            // the context means a later OnShow without new SetData takes the store-product path.
            if (_contextDropMessage == null)
            {
                MessageRouter.RemoveListener<RewardDropMessage>(OnRewardDropMessage);
            }
            else
            {
                // Clean up context just in case
                _contextDropMessage = null;
            }

            SetPrizesInactive();
            base.OnHide();
        }

        private void OnAfterViewStateChange(string old, string current, int layer, object context)
        {
            // Returning from an error or maintenance state closes this popup by disabling its
            // layer.
            if (old.Equals("ERROR") || old.Equals("MAINTENANCE_POPUP"))
            {
                UIManager.Instance.DisableLayer(_popupLayer);
            }
        }

        [UsedImplicitly]
        private void Update()
        {
            // Nothing to do when no cards are active or all of them have been revealed, so the
            // scroll position is left alone once the drop is done.
            if (_activePrizes == null || !_activePrizes.Any() || _activePrizes.Count <= _currentIndex)
            {
                return;
            }

            // Keeps the horizontal scroll at its right end for as long as cards are still being
            // revealed.
            _scrollRect.horizontalNormalizedPosition = 1;
        }

        public void Close()
        {
            // Layer 6 is disabled on every close, before either the context's CloseAction runs or
            // the popup layer is disabled.
            UIManager.Instance.DisableLayer(6);
            if (_contextDropMessage != null && _contextDropMessage.CloseAction != null)
            {
                _contextDropMessage.CloseAction();
            }
            else
            {
                UIManager.Instance.DisableLayer(_popupLayer);
            }

            SetPrizesInactive();
        }

        // generic object pool functions
        private CrateRewardItemViewModel CreatePoolItem(GameObject prefab)
        {
            // Unity names the copy after the prefab, so the name still contains the prefab name
            // that SetPrizesInactive uses to choose the pool to return it to.
            var spawnedObject = Instantiate(prefab);

            spawnedObject.gameObject.name += "_pooled";

            CrateRewardItemViewModel viewModel = spawnedObject.GetComponent<CrateRewardItemViewModel>();

            // Passing false keeps the prefab's local position, rotation and scale under this
            // object.
            spawnedObject.transform.SetParent(transform, false);
            // Created hidden, and DropRewards activates it when its turn comes.
            spawnedObject.SetActive(false);

            return viewModel;
        }

        /// <summary>
        /// Fetching and recycling both hide the item, so a card becomes visible only through
        /// DropRewards.
        /// </summary>
        private void FetchPoolItem(CrateRewardItemViewModel item)
        {
            item.gameObject.SetActive(false);
        }

        private void RecyclePoolItem(CrateRewardItemViewModel item)
        {
            item.gameObject.SetActive(false);
        }

        private void SetPrizesInactive()
        {
            // Requires Initialize to have run, since _activePrizes is created there.
            for (var i = 0; i < _activePrizes.Count; i++)
            {
                var item = _activePrizes[i];
                var card = item.GetComponent<UIRewardCard>();

                if (card != null)
                {
                    var gridPoint = card.gridPoint;
                    if (gridPoint != null && Array.IndexOf(_rewardGridUnder5, gridPoint) < 0)
                    {
                        // Only the clones made for longer lists are destroyed; the fixed points
                        // from _rewardGridUnder5 are kept for later showings.
                        Destroy(gridPoint.gameObject);
                    }
                }

                // The rare prefab name is tested first. An item whose name matches neither prefab
                // is not recycled, but it is still removed from the list below.
                if (item.name.Contains(_rareItemPrefab.name))
                {
                    _rarePrizePool.RecycleInstance(item);
                }
                else if (item.name.Contains(_itemPrefab.name))
                {
                    _prizePool.RecycleInstance(item);
                }
            }

            _activePrizes.Clear();
        }

        private void ShowRewardDropList(string rewardId, List<GIItemDropEntity> list)
        {
            // Resolved on first use and cached.
            if (_rewardInjection == null)
            {
                _rewardInjection = ServiceFactory.Instance.Resolve<RewardInjection>();
            }

            // The list passed on is the one RewardInjection returns, not the raw drops.
            SetupRewardDrop(_rewardInjection.GetUpdatedRewards(rewardId, list));
            _prefabAnim.SetTrigger(_showItemsTrigger);
            StartCoroutine(DropRewards());
        }

        private void OnRewardDropMessage(RewardDropMessage msg)
        {
            ShowRewardDropList(msg.RewardId, msg.Drops);
        }

        private IEnumerator DropRewards()
        {
            // Each pass waits _dropInterval, then activates and shows the card at _currentIndex
            // and advances the index. For example, three cards at 0.5 seconds appear at 0.5, 1.0
            // and 1.5 seconds, and then the collect trigger fires.
            while (_currentIndex < _activePrizes.Count)
            {
                yield return new WaitForSeconds(_dropInterval);
                _activePrizes[_currentIndex].gameObject.SetActive(true);
                _activePrizes[_currentIndex++].OnShow();
            }

            _prefabAnim.SetTrigger(_showCollectTrigger);
        }

        public void DispatchTriggerNow()
        {
        }

        private void SetupRewardDrop(IList<GIItemDropEntity> list)
        {
            // An empty list adds no cards and leaves _currentIndex unchanged.
            if (!list.Any())
            {
                return;
            }

            _currentIndex = 0;

            // Calculate grid size
            // I've hard-coded the grids to allow flexibility in case of rewards not perfectly divisible by 5
            if (list.Count <= 5)
            {
                _targetRewardGrid = _rewardGridUnder5;
            }
            else
            {
                _targetRewardGrid = new RectTransform[list.Count];
                for (var i = 0; i < list.Count; ++i)
                {
                    var gridPointGameObject = Instantiate(_scrollableRewardsElement.gameObject,
                        _scrollableRewardsElement.parent);

                    gridPointGameObject.SetActive(false);

                    _targetRewardGrid[i] = gridPointGameObject.GetComponent<RectTransform>();
                }
            }

            var gameItemFacade = ServiceFactory.Instance.Resolve<GameItemFacade>();
            for (var i = 0; i < list.Count; ++i)
            {
                var reward = list[i];

                var baseGameItem = gameItemFacade.GetGameItemById(reward.ItemId);

                // A character piece is shown as a new drop that carries the piece's CharacterId,
                // with the same Amount and IsSpecialDrop. Other items pass through unchanged.
                var giDropEntity = baseGameItem.Type == GameItemType.CharacterPiece
                    ? new GIItemDropEntity(
                        ((GICharacterPiece)baseGameItem).CharacterId,
                        reward.Amount,
                        reward.IsSpecialDrop)
                    : reward;

                // Special drops take a card from the rare pool and others from the regular pool. i
                // ties each card to the grid point with the same index.
                SetupItemDrop(
                    giDropEntity.IsSpecialDrop ? _rarePrizePool.FetchInstance() : _prizePool.FetchInstance(),
                    giDropEntity,
                    i
                    );
            }
        }

        private void SetupItemDrop(CrateRewardItemViewModel item, GIItemDropEntity itemDrop, int index)
        {
            // The card's grid point is the slot at this reward's index. Adding to _activePrizes in
            // call order keeps the reveal order equal to the reward order.
            var card = item.GetComponentInChildren<UIRewardCard>();
            card.gridPoint = _targetRewardGrid[index];
            item.SetReward(itemDrop);
            _activePrizes.Add(item);
        }
    }
}
