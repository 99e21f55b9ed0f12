/*
 * Drives the bank manager popup. On each show it builds the delivery system's first crate into a
 * model, lists banks as cards whose callbacks either send that crate to a bank or open a crate in
 * place, and listens for RewardDropMessage. A drop list becomes pooled reward cards, and Update
 * reveals them one per interval once the animator signals the crate is ready to pop. The bank
 * callbacks act only while _idleState is set, and they clear it; Init and Close set it again.
 * Animator callbacks advance the moves and the opening, and OnHide tears everything down.
 */
using Branevia.Pepe.Misc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Sound;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using JetBrains.Annotations;
using UnityEngine;
using Branevia.UI.Base;
using Branevia.Util;
using Frictionless;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Common.Util;
using UnityEngine.UI;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;

namespace Branevia.Pepe.Business.UI.Gacha.Rewards
{
    public class BankManagerPopupViewModel : ViewModel
    {
        private InventoryFacade _inventory;
        private BankFacade _bankFacade;
        private LocalizationService _locale;
        private DeliverySystemFacade _deliveryFacade;
        private MatchMakingFacade _matchMakingFacade;
        private AssetFacade _assetFacade;
        private GameItemFacade _gameItem;
        private DeliverySystemFacade _deliverySystem;


        #region Methods

        protected override void Awake()
        {
            base.Awake();

            _inventory = ServiceFactory.Instance.Resolve<InventoryFacade>();
            _bankFacade = ServiceFactory.Instance.Resolve<BankFacade>();
            _matchMakingFacade = ServiceFactory.Instance.Resolve<MatchMakingFacade>();
            _locale = ServiceFactory.Instance.Resolve<LocalizationService>();
            _deliveryFacade = ServiceFactory.Instance.Resolve<DeliverySystemFacade>();
            _gameItem = ServiceFactory.Instance.Resolve<GameItemFacade>();
            _assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();
            _deliverySystem = ServiceFactory.Instance.Resolve<DeliverySystemFacade>();
            // The parameter name is hashed once so ActivateJustGotCrateEffect can set it by id.
            _wonCrateEffectAnimKey = Animator.StringToHash("Won_Crate_Effect");

            _crateLayer = LayerMask.NameToLayer("UI");
            _prefabAnim = GetComponent<Animator>();
            // The grid length has to be read before CreatePools, because both pools are sized from
            // _maxCrateRewards, and the rare pool gets the same size.
            _maxCrateRewards = _rewardGrid.Length;
            _maxRareCrateRewards = _maxCrateRewards;
            // Localized once here and reused by Update whenever NextDeliveryTime is not positive.
            _deliveryIncomingMessage = _locale.Localize("ui_bank_manager_refreshing_message");

            CreatePools();
        }

        public override void OnShow()
        {
            base.OnShow();
            Init();
            // Update does nothing until this flag is set; OnHide clears it again.
            _ok2Update = true;
        }

        /// <summary>
        /// Seconds between one reward card appearing and the next in Update.
        /// </summary>
        [HeaderAttribute("Rewards")] [SerializeField] private float _dropInterval = 0.5f;

        /// <summary>
        /// The wait after the crate is hidden before switching to the set-defenders state.
        /// </summary>
        [SerializeField] [UsedImplicitly] private float _transitionDelay = 1.5f; //seconds

        /// <summary>
        /// Defers SetBool until the current crate Animator reports isInitialized and its object is
        /// active; Init turns the effect on and GoToHeader turns it off.
        /// </summary>
        protected IEnumerator ActivateJustGotCrateEffect(bool value)
        {
            yield return new WaitUntil(() => _crateAnim.isInitialized && _crateAnim.gameObject.activeSelf);
            _crateAnim.SetBool(_wonCrateEffectAnimKey, value);
        }

        /// <summary>
        /// Rebuilds the slot crate from the delivery system's first crate. CrateSlotAvailable
        /// records whether one exists, and while it is false Update polls for a delivery.
        /// </summary>
        private void Init()
        {
            SetPrizesInactive();

            _currentCrate = _deliverySystem.FirstCrate();
            CrateSlotAvailable.Value = _currentCrate != null;

            if (CrateSlotAvailable.Value)
            {
                _crateModel = Instantiate(_assetFacade.GetCratePrefab(_currentCrate.GameItem));
                // Without a holder the model stays at the scene root, so the local resets below
                // act as world values.
                if (_holder != null)
                {
                    _crateModel.transform.parent = _holder;
                }

                // Every child is moved to the UI layer as well, not only the root.
                GameObjectUtils.SetLayerRecursive(_crateModel, _crateLayer);

                _crateModel.transform.localRotation = Quaternion.identity;
                _crateModel.transform.localPosition = Vector3.zero;
                _crateModel.transform.localScale = Vector3.one;

                _crateAnim = _crateModel.GetComponent<Animator>();

                StartCoroutine(ActivateJustGotCrateEffect(true));

                TextTopTitle.Value = _locale.Localize(_currentCrate.Name);
                TextGems.Value = _currentCrate.CostToOpen;

                // Calling MoveCrate without a callback also clears any pending _onComplete.
                this.MoveCrate(_start);
            }

            GenerateBanksList();

            // OnHide removes this listener. Init runs on every show, and also from Update and
            // Close, so any earlier registration is removed before the listener is added.
            MessageRouter.RemoveListener<RewardDropMessage>(OpenCrateHandler);
            MessageRouter.AddListener<RewardDropMessage>(OpenCrateHandler);

            CrateInteractable.Value = true;
            _idleState = true;
            // Shows a single "!" badge when the inventory holds any defense log item, and null
            // otherwise.
            TextNotificationBattleLog.Value = _inventory.GetItemsByType(EPlayerItemType.DefenseLog).Cast<PlayerItemDefenseLog>().Any() ? new[] { "!" } : null;
        }

        /// <summary>
        /// Only banks with a PlayerItem become cards, ordered by required player level and then by
        /// name. Each card gets the current crate's item (null when the slot is empty) and both
        /// crate callbacks. Close calls this again so the cards reflect the state after opening.
        /// </summary>
        private void GenerateBanksList()
        {
            List<BankDataInfo> banks = _bankFacade.GetAllBanks()
                .Where(i => i.PlayerItem != null)
                .OrderBy(i => i.RequiredPlayerLevel)
                .ThenBy(i => i.Name).ToList();

            BanksList.Value = banks.Select(i => new BankCardData
            {
                BankData = i,
                CrateItem = _currentCrate?.GameItem,
                CallCrate = CallCrateToBank,
                OpenCrate = OpenCrateFromBank
            });
        }


        /// <summary>
        /// Stops Update, drops the listener and destroys both crate objects, which are the same
        /// object after OpenInstantCrate. It then returns the prizes to their pools, leaving the
        /// view ready for the next OnShow.
        /// </summary>
        public override void OnHide()
        {
            _ok2Update = false;
            MessageRouter.RemoveListener<RewardDropMessage>(OpenCrateHandler);
            Destroy(_crateModel);
            Destroy(_crateToOpen);
            SetPrizesInactive();
            _crateReadyToPop = false;
            _crateModel = null;
            _crateToOpen = null;
            BanksList.Value = null;
        
            base.OnHide();
        }

        [UsedImplicitly]
        private void Update()
        {
            if (!_ok2Update)
                return;

            if (!CrateSlotAvailable.Value)
            {
                // A delivery that arrives while idle rebuilds the slot through Init and fires
                // just_got_crate; the return skips the prize step for this frame.
                if (_idleState && _deliveryFacade.HasCrateAvailable)
                {
                    Init();
                    _prefabAnim.SetTrigger("just_got_crate");
                    return;
                }
                else
                {
                    // Countdown text for an empty slot: a positive NextDeliveryTime is formatted,
                    // and zero or less shows the localized refreshing text.
                    TextTopTimer.Value = _deliveryFacade.NextDeliveryTime > 0
                        ? TimeFormat.FormatTime(_deliveryFacade.NextDeliveryTime)
                        : _deliveryIncomingMessage;
                }
            }

            // Both flags are needed. _runPrizeAnim comes from OpenCrateHandler and
            // _crateReadyToPop from AnimatorReadyToPop, and they may arrive in either order.
            if (_runPrizeAnim && _crateReadyToPop)
            {
                _currentTime += Time.deltaTime;
                // One step per interval: with 0.5 s and three drops, cards appear at about 0.5,
                // 1.0 and 1.5 s and collect fires at about 2.0 s. Resetting to zero discards any
                // overshoot.
                if (_currentTime > _dropInterval)
                {
                    _currentTime = 0.0f;
                    if (_currentIndex < _dropRewardCount)
                    {
                        _activePrizes[_currentIndex].gameObject.SetActive(true);
                        _activePrizes[_currentIndex].OnShow();

                        _currentIndex++;
                        if (_crateAnim != null)
                        {
                            _crateAnim.SetTrigger("Pop");
                        }
                    }
                    else
                    {
                        // After the last card, collect plays and both flags clear, so the reveal
                        // runs once per drop message.
                        _prefabAnim.SetTrigger("collect");
                        _runPrizeAnim = false;
                        _crateReadyToPop = false;
                    }
                }
            }
        }

        /// <summary>
        /// Caps both pool sizes and the number of cards shown per drop; both values equal the
        /// reward grid length.
        /// </summary>
        int _maxCrateRewards;
        int _maxRareCrateRewards;

        /// <summary>
        /// Holds the fetched cards in drop order. Update reveals them by index, and
        /// SetPrizesInactive returns them to their pools.
        /// </summary>
        List<CrateRewardItemViewModel> _activePrizes;

        ObjectPool<CrateRewardItemViewModel> _prizePool;
        ObjectPool<CrateRewardItemViewModel> _rarePrizePool;
        CrateDataInfo _currentCrate;

        /// <summary>
        /// _crateModel is the slot crate built by Init. _crateToOpen is the crate being opened: a
        /// separate instance from OpenCrateFromBank, or the same object as _crateModel after
        /// OpenInstantCrate.
        /// </summary>
        GameObject _crateModel;
        GameObject _crateToOpen;
        Animator _crateAnim;
        Animator _prefabAnim;
        int _crateLayer;
        bool _crateReadyToPop;
        bool _runPrizeAnim;
        float _currentTime;
        int _currentIndex;
        int _dropRewardCount;
        int _wonCrateEffectAnimKey;


        [HeaderAttribute("Crate Position References")] [SerializeField] [UsedImplicitly]
        private Transform _holder;

        [SerializeField] [UsedImplicitly] private Transform _start;
        [SerializeField] [UsedImplicitly] private Transform _header;
        [SerializeField] [UsedImplicitly] private Transform _open;

        [SerializeField] [UsedImplicitly] private GameObject _itemPrefab;
        [SerializeField] [UsedImplicitly] private GameObject _rareItemPrefab;
        /// <summary>
        /// One anchor per card slot. Its length sets the reward cap, and drop i uses slot i.
        /// </summary>
        [SerializeField] [UsedImplicitly] private RectTransform[] _rewardGrid;
        
        /// <summary>
        /// The callback for the move in progress; OnCrateMoveCompleted runs it once.
        /// </summary>
        private Action _onComplete;
        private bool _ok2Update;
        /// <summary>
        /// Set in Init and Close and cleared by the crate actions; the bank callbacks refuse to act
        /// while it is false.
        /// </summary>
        private bool _idleState;
        private string _deliveryIncomingMessage = string.Empty;
     

        public PropertyBinding<bool> CrateInteractable;
        public PropertyBinding<bool> CrateSlotAvailable;
        public PropertyBinding<string> TextTopTitle;
        public PropertyBinding<int> TextGems;
        public PropertyBinding<string> TextTopTimer;
        public PropertyBinding<IEnumerable<BankCardData>> BanksList;

        public PropertyBinding<IEnumerable<string>> TextNotificationBattleLog;

        private void CreatePools()
        {
            _activePrizes = new List<CrateRewardItemViewModel>();

            // Each pool creates cards from its own prefab and hides them on both fetch and
            // recycle; Update is what shows them later.
            _prizePool = new ObjectPool<CrateRewardItemViewModel>(() => CreatePoolItem(_itemPrefab), FetchPoolItem,
                RecyclePoolItem, _maxCrateRewards);

            _rarePrizePool =
                new ObjectPool<CrateRewardItemViewModel>(() => CreatePoolItem(_rareItemPrefab),
                    FetchPoolItem, RecyclePoolItem, _maxRareCrateRewards);
        }

        /// <summary>
        /// The "_pooled" suffix goes after Unity's clone name, which still contains the prefab name
        /// that SetPrizesInactive matches on. Passing false to SetParent keeps the prefab's local
        /// layout under this popup.
        /// </summary>
        private CrateRewardItemViewModel CreatePoolItem(GameObject prefab)
        {
            GameObject item = Instantiate(prefab);
            item.gameObject.name += "_pooled";
            CrateRewardItemViewModel viewModel = item.GetComponent<CrateRewardItemViewModel>();
            item.transform.SetParent(transform, false);
            item.SetActive(false);
            return viewModel;
        }

        private void FetchPoolItem(CrateRewardItemViewModel item)
        {
            item.gameObject.SetActive(false);
        }

        private void RecyclePoolItem(CrateRewardItemViewModel item)
        {
            item.gameObject.SetActive(false);
        }

        private void MoveCrate(Transform target, Action onComplete = null)
        {
            MoveCrate moveCrate = _crateModel.GetComponent<MoveCrate>(); // Ouch, slow
            if (moveCrate != null)
            {
                _onComplete = onComplete;
                moveCrate.MoveToTransform(target);
            }
            else if (onComplete != null)
                onComplete();
        }

        /// <summary>
        /// Returns each active card to the pool whose prefab name appears in the card's own name.
        /// Rare is tested first, so a rare card whose name also contains the plain prefab's name
        /// still goes to the rare pool. A card that matches neither is removed from the list
        /// without being recycled.
        /// </summary>
        private void SetPrizesInactive()
        {
            foreach (CrateRewardItemViewModel item in _activePrizes)
            {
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

        /// <summary>
        /// Builds the cards for a drop message, using at most _maxCrateRewards drops: seven drops
        /// with a five-slot grid show only the first five. A null drop list still sets
        /// _runPrizeAnim, which gives zero cards and a collect after one interval once the animator
        /// is ready.
        /// </summary>
        private void OpenCrateHandler(RewardDropMessage msg)
        {
            _currentIndex = 0;
            _dropRewardCount = 0;

            if (msg.Drops != null)
            {
                _dropRewardCount = Math.Min(msg.Drops.Count, _maxCrateRewards);

                for (int i = 0; i < _dropRewardCount; i++)
                {
                    GIItemDropEntity original = msg.Drops.ElementAt(i);
                    // The lookup passes GameItemType.Unknown. A character piece is then rewritten
                    // as a drop of its CharacterId, keeping the amount and the special flag.
                    GIBaseItem gameItem = _gameItem.GetGameItemById(original.ItemId, GameItemType.Unknown);
                    GIItemDropEntity drop = gameItem.Type == GameItemType.CharacterPiece
                        ? new GIItemDropEntity(((GICharacterPiece)gameItem).CharacterId, original.Amount, original.IsSpecialDrop)
                        : original;

                    // Special drops take a card from the rare pool; all others take one from the
                    // normal pool.
                    SetupItemDrop(drop.IsSpecialDrop ? _rarePrizePool.FetchInstance() : _prizePool.FetchInstance(), drop, i);
                }
            }

            _runPrizeAnim = true;
        }

        private void SetupItemDrop(CrateRewardItemViewModel item, GIItemDropEntity itemDrop, int index)
        {
            // index stays below the grid length because of the clamp in OpenCrateHandler.
            item.GetComponentInChildren<UIRewardCard>().gridPoint = _rewardGrid[(index)];
            item.SetReward(itemDrop);
            _activePrizes.Add(item);
        }

        #endregion

        #region UI Interface

        /// <summary>
        /// Bank card callback. While idle it hides the slot crate, spawns a separate instance of
        /// the given crate under _open, fires its Opened trigger and returns true; otherwise it
        /// returns false. Because _crateToOpen then differs from _crateModel, Close later shows the
        /// slot crate again instead of rebuilding it.
        /// </summary>
        bool OpenCrateFromBank(GICrate crate)
        {
            if (_idleState)
            {
                _idleState = false;
                _prefabAnim.SetTrigger("open_crate");

                CrateInteractable.Value = false;

                if (_crateModel)
                {
                    _crateModel.SetActive(false);
                }

                _crateToOpen = Instantiate(_assetFacade.GetCratePrefab(crate));
                _crateToOpen.transform.parent =  _open;

                GameObjectUtils.SetLayerRecursive(_crateToOpen, _crateLayer);

                _crateToOpen.transform.localRotation = Quaternion.identity;
                _crateToOpen.transform.localPosition = Vector3.zero;
                _crateToOpen.transform.localScale = Vector3.one;

                _crateAnim = _crateToOpen.GetComponent<Animator>();
                _crateAnim.SetTrigger("Opened");

                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Bank card callback. While idle it moves the slot crate to the card's transform, and
        /// PrepareToSetDefenders runs when the move completes, or at once if the crate has no
        /// MoveCrate component.
        /// </summary>
        bool CallCrateToBank(Transform targetPos)
        {
            if (_idleState)
            {
                _idleState = false;

                this.MoveCrate(targetPos, PrepareToSetDefenders);
                return true;
            }
            
            return false;
        }

        private void PrepareToSetDefenders()
        {
            _crateModel.SetActive(false);
            StartCoroutine(SetDefendersScreen());
        }

        /// <summary>
        /// Waits _transitionDelay seconds, disables UI layer 1 and switches to SET_DEFENDERS with
        /// the current crate as data.
        /// </summary>
        IEnumerator SetDefendersScreen()
        {
            yield return new WaitForSeconds(_transitionDelay);

            UIManager.Instance.DisableLayer(1);
            UIManager.Instance.ChangeState("SET_DEFENDERS", false, _currentCrate);
        }

        /// <summary>
        /// Opens the slot crate in place only when OpenCrate(true) returns true. Pointing
        /// _crateToOpen at _crateModel is what lets Close destroy the opened crate and rebuild the
        /// slot through Init.
        /// </summary>
        public void OpenInstantCrate()
        {
            if (_currentCrate == null || !_currentCrate.OpenCrate(true))
                return;

            _idleState = false;

            _crateToOpen = _crateModel;

            GoToCenter();
        }
        
        /// <summary>
        /// Interaction is switched off at the end of the frame rather than immediately. The effect
        /// is turned off, and OnCrateOnHeader runs when the move completes.
        /// </summary>
        public void GoToHeader()
        {

            StartCoroutine(BlockInteraction());
            
            if (_prefabAnim != null)
            {
                _prefabAnim.SetTrigger("crate_to_idle");
            }

            StartCoroutine(ActivateJustGotCrateEffect(false));
            this.MoveCrate(_header, OnCrateOnHeader);
        }

        IEnumerator BlockInteraction()
        {
            yield return new WaitForEndOfFrame();
            CrateInteractable.Value = false;
        }

        /// <summary>
        /// Counts the characters not already defending. Defenders are summed over bank buildings
        /// that are in revenge, judged by their first crate slot, or that hold any crate slot, and
        /// each bank needs at least one crate slot for First. For example, 8 characters, 5
        /// defenders and a minimum of 4 leave 3 free, so NO_DEFENDERS opens if any bank has an
        /// Available slot.
        /// </summary>
        void OnCrateOnHeader()
        {
            var revenges = _bankFacade.GetAllBanks()
                .Where(i => i.CrateSlots().First().Status == BankSlotStatus.Revenge)
                .Select(i => i.PlayerItemId);

            var charaterCount = _inventory.GetItemsByType(EPlayerItemType.Character).Count;
            var defenderCount = _inventory.GetItemsByType(EPlayerItemType.Building).OfType<PlayerItemBuildingBank>()
                .Where(i => revenges.Contains(i.PlayerItemId) || i.PlayerCrateSlots.Any()).Sum(i => i.Defenders.Count);

            var wipedBankCount = _bankFacade.GetBanksBySlotStatus(BankSlotStatus.Available).Any();
            var hasEnoughChar = (charaterCount - defenderCount) >= _matchMakingFacade.BattleConfig.MinCharactersPerTeam;

            if (wipedBankCount && !hasEnoughChar)
            {
                UIManager.Instance.ChangeState("NO_DEFENDERS");
            }
        }

        public void GoToCenter()
        {
            if (_prefabAnim != null)
            {
                _prefabAnim.SetTrigger("open_crate");
            }

            // Passing no callback clears any pending _onComplete.
            this.MoveCrate(_open);
        }

        /// <summary>
        /// The callback is cleared before it runs, so a callback that starts another move can
        /// register its own without it being wiped. A repeated animator call then does nothing.
        /// </summary>
        public void OnCrateMoveCompleted(Animator parent, AnimatorStateInfo stateInfo, int layer)
        {
            if (_onComplete != null)
            {
                Action oc = _onComplete;
                _onComplete = null;
                oc();
            }
        }

        public void OnEnterOpenCrate(Animator parent, AnimatorStateInfo stateInfo, int layer)
        {
            if (_crateAnim != null)
            {
                _crateAnim.SetTrigger("Opened");
            }
        }

        /// <summary>
        /// Marks the crate as ready; Update starts revealing cards once OpenCrateHandler has also
        /// run.
        /// </summary>
        public void AnimatorReadyToPop(Animator parent, AnimatorStateInfo stateInfo, int layer)
        {
            _crateReadyToPop = true;
        }

        /// <summary>
        /// Recycles the prizes and returns to idle, with reference equality choosing the branch.
        /// After OpenInstantCrate the opened crate is the slot crate, so it is destroyed and Init
        /// builds the next one and sends it to the header. After OpenCrateFromBank only the
        /// separate instance is destroyed and the hidden slot crate is shown again. Two nulls also
        /// compare equal, which takes the Init branch.
        /// </summary>
        public void Close()
        {
            var justOpenedCrateWasShown = _crateModel == _crateToOpen;
            CrateInteractable.Value = true;
            SetPrizesInactive();
            GenerateBanksList();

            Destroy(_crateToOpen);
            _crateToOpen = null;
            _crateReadyToPop = false;
            _runPrizeAnim = false;

            if (justOpenedCrateWasShown)
            {
                Init();
                this.MoveCrate(_header);
            }
            else if (_crateModel != null)
            {
                _crateModel.SetActive(true);
                // Points _crateAnim back at the slot crate, because OpenCrateFromBank had switched
                // it to the destroyed instance.
                _crateAnim = _crateModel.GetComponent<Animator>();
            }

            _prefabAnim.SetTrigger("crate_to_idle");
            _idleState = true;
        }
        
        #endregion
    }
}
