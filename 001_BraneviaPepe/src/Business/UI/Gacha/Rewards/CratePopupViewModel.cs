/*
 * Drives the crate popup: it picks the crate to show, places a 3D crate model in the popup, fills
 * the title, timer and gem-cost bindings, offers one card per bank, and plays the reward reveal.
 * OnShow decides the crate (the opening crate, then the new crate, then the raid crate) and starts
 * a coroutine that presses the crate automatically after a delay. Crate moves run through
 * MoveCrate, which stores one pending callback that the animator-driven OnCrateMoveCompleted fires
 * once. Opening a crate leads to a RewardDropMessage that fills prizes from two pools. Update then
 * reveals the prizes one by one after the animator signals it is ready. Close either restores the
 * shown crate or routes the UI to the next state. _idleState gates the bank card callbacks, and
 * _crateModel versus _crateToOpen records which crate is being opened.
 */
namespace Branevia.Pepe.Business.UI.Gacha.Rewards {
    using Branevia.DataStructures;
    using Branevia.Messaging;
    using Branevia.Pepe.Business.Gameplay.Inventory;
    using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
    using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
    using Branevia.Pepe.Business.Gameplay.StoreLink;
    using Branevia.Pepe.Business.Management;
    using Branevia.Pepe.Business.Sound;
    using Branevia.Pepe.Business.UI.EndMatch;
    using Branevia.Pepe.Business.UI.Shop;
    using Branevia.Pepe.Common.Assets;
    using Branevia.Pepe.Common.Localization;
    using Branevia.Pepe.Common.MVVM;
    using Branevia.Pepe.Common.Util;
    using Branevia.Pepe.Core.PepePlatform.Facade;
    using Branevia.Pepe.Core.PepePlatform.Model;
    using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
    using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
    using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.Recipes;
    using Branevia.UI.Base;
    using Branevia.Util;
    using JetBrains.Annotations;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Branevia.UI.Base.Data;
    using UnityEngine;
    using Branevia.Pepe.Misc;

    public class CratePopupViewModel : ViewModel {
        /// <summary>
        /// UIManager layer indices disabled when the crate is discarded; Close disables layer 1 by
        /// literal, the same value as _cratePopupLayer.
        /// </summary>
        private const int _cratePopupLayer = 1;
        private const int _noDefendersPopupLayer = 7;

        /// <summary>
        /// True when the crate facade already has a crate being opened; OnShow then skips the intro
        /// move, and CrateInteractable is set to its inverse.
        /// </summary>
        public PropertyBinding<bool> CrateOpening;
        public PropertyBinding<bool> DiscardInteract;
        public PropertyBinding<bool> OpenInteract;
        public PropertyBinding<bool> CrateInteractable;
        public PropertyBinding<string> TextTopTitle;
        public PropertyBinding<string> TextGems;
        public PropertyBinding<string> TextTopTimer;
        /// <summary>
        /// One card per bank, sorted by required player level, each carrying callbacks back into
        /// this view model.
        /// </summary>
        public PropertyBinding<IEnumerable<BankCardData>> BanksList;

        [Header("Rewards")]
        [SerializeField]
        private float _dropInterval = .5f;

        [SerializeField]
        [UsedImplicitly]
        private float _transitionDelay = 1.5f;

        [SerializeField]
        [Range(0, 10)]
        [Tooltip("How long we wait for the user's input until the crate is pressed automatically?")]
        private float _autoClickCrateDelay = 3f;

        /// <summary>
        /// Equals the number of reward grid slots; it sizes both pools, and OpenCrateHandler clamps
        /// drops to it so every shown drop has a grid point.
        /// </summary>
        private int _maxCrateRewards;
        private int _maxRareCrateRewards;
        /// <summary>
        /// Prizes fetched from either pool, in drop order; Update reveals them by index, and
        /// SetPrizesInactive returns them to their pool by matching the name.
        /// </summary>
        private List<CrateRewardItemViewModel> _activePrizes;
        private ObjectPool<CrateRewardItemViewModel> _prizePool;
        private ObjectPool<CrateRewardItemViewModel> _rarePrizePool;
        /// <summary>
        /// Instant-open recipe for the current crate, used for the displayed gem cost and handed to
        /// the store link when gems are short.
        /// </summary>
        private GIRecipeInstantOpenCrate _recipeInstantOpenCrate;

        private GICrate _crate;
        /// <summary>
        /// _crateModel is the crate shown in the popup. _crateToOpen is the crate being opened:
        /// either the same object, or a separate instance made by OpenCrateFromBank. Close compares
        /// the two to decide what to do.
        /// </summary>
        private GameObject _crateModel;
        private GameObject _crateToOpen;
        private Animator _crateAnim;
        private Animator _prefabAnim;
        /// <summary>
        /// Index of the UI layer, applied recursively to every crate instance.
        /// </summary>
        private int _crateLayer;

        /// <summary>
        /// Set when a SetCratePopupModel message supplied the model; OnShow then neither
        /// instantiates nor positions it, and CheckCrateOnHold does the positioning.
        /// </summary>
        private bool _importedCrateModel;
        /// <summary>
        /// Update reveals prizes only while both _crateReadyToPop (set by the animator callback)
        /// and _runPrizeAnim (set by the drop handler) are true.
        /// </summary>
        private bool _crateReadyToPop;
        private bool _runPrizeAnim;
        /// <summary>
        /// Reveal timer accumulator, next prize index, and number of prizes to reveal for the
        /// current drop.
        /// </summary>
        private float _currentTime;
        private int _currentIndex;
        private int _dropRewardCount;

        [Header ("Crate Position References")]

        [SerializeField]
        [UsedImplicitly]
        private Transform _holder;

        [SerializeField]
        [UsedImplicitly]
        private Transform _start;

        [SerializeField]
        [UsedImplicitly]
        private Transform _header;

        [SerializeField]
        [UsedImplicitly]
        private Transform _open;

        [SerializeField]
        [UsedImplicitly]
        private GameObject _itemPrefab;

        [SerializeField]
        [UsedImplicitly]
        private GameObject _rareItemPrefab;

        [SerializeField]
        [UsedImplicitly]
        private RectTransform[] _rewardGrid;

        /// <summary>
        /// Single pending completion for a crate move; each MoveCrate call overwrites it.
        /// </summary>
        private Action _onComplete;
        /// <summary>
        /// Gate for the bank card callbacks. OnShow, Close and DiscartCrate set it true; opening or
        /// moving a crate sets it false, so only one bank action is accepted until the popup is
        /// idle again.
        /// </summary>
        private bool _idleState;
        private int _wonCrateEffectAnimKey;
        private InventoryFacade _inventory;
        private BankFacade _bankFacade;
        private CrateFacade _crateFacade;
        private GachaFacade _gachaFacade;
        private UiFlowFacade _uiFlowFacade;
        private LocalizationService _local;
        private MatchMakingFacade _matchMakingFacade;
        private CrateDataInfo _currentCrate;
        private MatchMakingFacade _match;
        private GameItemFacade _gameItem;
        private AssetFacade _assetFacade;
        private PepeStateManager _stateManager;
        private ShopFacade _shopFacade;
        private StoreLinkFacade _storeLinkFacade;
        /// <summary>
        /// Minimum team size read from the battle config, compared in OnCrateOnHeader against
        /// characters not yet placed as defenders.
        /// </summary>
        private int _minCharactersPerTeam;
        private GlobalTimeFacade _globalTimeFacade;

        /// <summary>
        /// Handle to the auto-press coroutine, kept so GoToHeader can stop it and OnShow can
        /// restart it.
        /// </summary>
        private IEnumerator _autoClickCoroutine;

        /// <summary>
        /// Resolves the services once. _maxCrateRewards is read from _rewardGrid before CreatePools
        /// runs, because the pool sizes depend on it.
        /// </summary>
        protected override void Awake() {
            base.Awake();

            _inventory = Frictionless.ServiceFactory.Instance.Resolve<InventoryFacade>();
            _bankFacade = Frictionless.ServiceFactory.Instance.Resolve<BankFacade>();
            _gachaFacade = Frictionless.ServiceFactory.Instance.Resolve<GachaFacade>();
            _uiFlowFacade = Frictionless.ServiceFactory.Instance.Resolve<UiFlowFacade>();
            _crateFacade = Frictionless.ServiceFactory.Instance.Resolve<CrateFacade>();
            _local = Frictionless.ServiceFactory.Instance.Resolve<LocalizationService>();
            _matchMakingFacade = Frictionless.ServiceFactory.Instance.Resolve<MatchMakingFacade>();
            _match = Frictionless.ServiceFactory.Instance.Resolve<MatchMakingFacade>();
            _gameItem = Frictionless.ServiceFactory.Instance.Resolve<GameItemFacade>();
            _assetFacade = Frictionless.ServiceFactory.Instance.Resolve<AssetFacade>();
            _stateManager = Frictionless.ServiceFactory.Instance.Resolve<PepeStateManager>();
            _shopFacade = Frictionless.ServiceFactory.Instance.Resolve<ShopFacade>();
            _storeLinkFacade = Frictionless.ServiceFactory.Instance.Resolve<StoreLinkFacade>();
            _globalTimeFacade = Frictionless.ServiceFactory.Instance.Resolve<GlobalTimeFacade>();

            // Hashed once for ActivateJustGotCrateEffect; SetCrateModel sets the same parameter by
            // its string name.
            _wonCrateEffectAnimKey = Animator.StringToHash("Won_Crate_Effect");
            _minCharactersPerTeam = _matchMakingFacade.BattleConfig.MinCharactersPerTeam;

            // Registered here and removed in OnDestroy, so a crate model can be received even
            // while the popup is hidden.
            MessageRouter.AddListener<SetCratePopupModel>(SetCrateModel);

            _crateLayer = LayerMask.NameToLayer("UI");
            _prefabAnim = GetComponent<Animator> ();
            _maxCrateRewards = _rewardGrid.Length;
            _maxRareCrateRewards = _maxCrateRewards;

            CreatePools();
        }

        [UsedImplicitly]
        private void OnDestroy()
        {
            MessageRouter.RemoveListener<SetCratePopupModel>(SetCrateModel);
        }

        /// <summary>
        /// Stores the supplied model and switches its won-crate effect on, but does not parent or
        /// place it; CheckCrateOnHold does that later.
        /// </summary>
        private void SetCrateModel (SetCratePopupModel obj) {
            _crateModel = obj.CrateModel;
            _crateAnim = _crateModel.GetComponent<Animator> ();
            _crateAnim.SetBool ("Won_Crate_Effect", true);
            _importedCrateModel = true;
        }

        /// <summary>
        /// Reparents the model under _holder when one is assigned, then resets the local rotation,
        /// position and scale so the model sits exactly at the holder origin. The animator is
        /// fetched again because _crateModel may have been replaced.
        /// </summary>
        private void SetCrateModelPosition () {
            if (_holder != null)
            {
                _crateModel.transform.parent = _holder;
            }

            _crateModel.SetLayerRecursive (_crateLayer);
            _crateModel.transform.localRotation = Quaternion.identity;
            _crateModel.transform.localPosition = Vector3.zero;
            _crateModel.transform.localScale = Vector3.one;
            _crateAnim = _crateModel.GetComponent<Animator> ();
        }

        /// <summary>
        /// Animator state callback; acts only once per imported model because the flag is cleared
        /// here, and it enables the crate animator after placing the model.
        /// </summary>
        public void CheckCrateOnHold (Animator parent, AnimatorStateInfo anim, int layer) {
            if (!_importedCrateModel ) {
                return;
            }

            SetCrateModelPosition ();
            _importedCrateModel = false;
            _crateAnim.enabled = true;
        }

        /// <summary>
        /// Waits until the crate animator is initialized and its object is active before setting
        /// the effect parameter, so the call is deferred while the model is hidden.
        /// </summary>
        protected IEnumerator ActivateJustGotCrateEffect (bool value) {
            yield return new WaitUntil (() => _crateAnim.isInitialized && _crateAnim.gameObject.activeSelf);
            _crateAnim.SetBool (_wonCrateEffectAnimKey, value);
        }

        /// <summary>
        /// Pressing the crate automatically is the same as the user calling GoToHeader.
        /// </summary>
        private IEnumerator WaitForDelayAndPressTheCreate () {
            yield return new WaitForSeconds (_autoClickCrateDelay);
            GoToHeader ();
        }

        public override void OnShow() {
            base.OnShow();
            // Returns any prizes left from a previous showing to their pools before setting up
            // again.
            SetPrizesInactive();
            // A crate that is already opening takes precedence over a newly received one.
            CrateDataInfo crate = _crateFacade.OpeningCrate ?? _crateFacade.NewCrate;
            if (crate != null)
            {
                _crate = crate.GameItem;
                if (!_importedCrateModel)
                {
                    _crateModel = Instantiate(_assetFacade.GetCratePrefab(_crate));
                }
            }
            else if (_match.Status != EMatchmakingStatus.Idle)
            {
                // With no crate in the facade but matchmaking active, the crate comes from the
                // raid: the safe's replacement crate when attacking a safe, otherwise the selected
                // target's crate.
                string crateId = _match.IsAttackingSafe ? _match.SafeReplacementCrateId : _match.SelectedRaidTarget.Crate.Id;
                
                _crate = (GICrate)_gameItem.GetGameItemById(crateId, GameItemType.Crate);
                if (!_importedCrateModel)
                {
                    _crateModel = Instantiate(_assetFacade.GetCratePrefab(_crate));
                }
            }

            CrateOpening.Value = _crateFacade.OpeningCrate != null;

            // Only a locally instantiated model is placed here; an imported model waits for
            // CheckCrateOnHold.
            if (!_importedCrateModel && _crateModel != null)
            {
                SetCrateModelPosition();
                if (CrateOpening.Value)
                {
                    // An opening crate goes straight to the center as the crate to open; otherwise
                    // the won effect is played and the crate moves to the start point.
                    _crateToOpen = _crateModel;
                    _crateAnim.SetTrigger("opened");
                    GoToCenter();
                }
                else
                {
                    StartCoroutine(ActivateJustGotCrateEffect(true));
                    MoveCrate(_start);
                }
            }

            // Added on every show and removed in OnHide, so drops are handled only while the popup
            // is visible.
            MessageRouter.AddListener<RewardDropMessage>(OpenCrateHandler);

            _currentCrate = null;
            DiscardInteract.Value = true;
            //Gacha rewards popup
            if (_crateFacade.NewCrate != null) {
                DebugLog.Message("from try to get new crate from NewCrateMessage", ELogCategory.Gacha);
                // A crate from the facade wins. Otherwise, when the latest gacha drop was a crate,
                // the first inventory crate whose id appears in that drop's modified ids is
                // registered as new.
                _currentCrate = _crateFacade.NewCrate;
            } else if (_gachaFacade.LatestDrop != null && _gachaFacade.LatestDrop.ItemType == GameItemType.Crate) {
                DebugLog.Message("from get latest gacha drop ", ELogCategory.Gacha);
                PlayerItem crateItem = _inventory.GetItemsByType (EPlayerItemType.Crate)
                    .FirstOrDefault (i => _gachaFacade.LatestDrop.ModifiedPlayerItemIds.Contains (i.PlayerItemId));
                if (crateItem != null) {
                    _currentCrate = _crateFacade.RegisterNewCrate (crateItem as PlayerItemCrate);
                }
            }

            if (_matchMakingFacade.Status == EMatchmakingStatus.Raid && !_matchMakingFacade.IsTutorialBattle) {
                //button info update
                if(_match.IsAttackingSafe) {
                    // Attacking a safe shows the crate's full open time; for example,
                    // TimeToOpenMillis 7,200,000 becomes 7200 seconds for FormatTime.
                    TextTopTitle.Value = _local.Localize(_crate.Name);

                    long crateTotalTimeToOpenSeconds = _crate.TimeToOpenMillis / 1000;
                    int timeSeconds = (int) crateTotalTimeToOpenSeconds;
                    TextTopTimer.Value = TimeFormat.FormatTime(timeSeconds);
                    
                    // The first recipe listing this crate's hash supplies the gem cost, rounded up
                    // (12.2 gems shows 13); OpenInteract is enabled only when a gem ingredient is
                    // found.
                    _recipeInstantOpenCrate = _gameItem.GetGameItemsByType<GIRecipeInstantOpenCrate>()
                        .FirstOrDefault(i => i.ApplicableToHash.Contains(_crate.HashId));
                    if (_recipeInstantOpenCrate != null)
                    {
                        RecipeIngredient gemIngredient = _recipeInstantOpenCrate.Ingredients.FirstOrDefault(i => i.ItemId == _inventory.Currency.GemId);
                        if (gemIngredient != null)
                        {
                            int gemValue = Mathf.CeilToInt(gemIngredient.Amount);
                            TextGems.Value = gemValue.ToString();
                            OpenInteract.Value = true;
                        }
                    }
                }
                else 
                {
                    // For another player's crate, the remaining time comes from server time and is
                    // rounded up before use.
                    MatchmakingEntry entry = _matchMakingFacade.SelectedRaidTarget;
                    long timeNowMilliseconds = _globalTimeFacade.ServerTime();
                    int timeRemainingSeconds = Mathf.CeilToInt(entry.CrateRemainingTimeToOpenInSeconds(timeNowMilliseconds));

                    TextTopTitle.Value = _local.Localize(entry.Crate.Name);
                    TextTopTimer.Value = TimeFormat.FormatTime(timeRemainingSeconds);
                    
                    // The cost scales with the remaining fraction and is rounded up: with 40 gems
                    // over 3600 s, 1800 s left gives 20 and 1801 s left gives 21.
                    float timeRemainingPercent = (float) timeRemainingSeconds / entry.CrateTotalTimeToOpenInSeconds();
                    int gemCostToOpen = Mathf.CeilToInt(entry.CrateOpenCost * timeRemainingPercent);
                    TextGems.Value = gemCostToOpen.ToString();

                    // Not used for the displayed cost on this path; kept so OpenInstantCrate can
                    // link to the store.
                    _recipeInstantOpenCrate = _gameItem.GetGameItemsByType<GIRecipeInstantOpenCrate>()
                        .FirstOrDefault(i => i.ApplicableToHash.Contains(_crate.HashId));

                    OpenInteract.Value = true;
                }
            } else if (_currentCrate != null) 
            {
                // Outside a raid, the title, timer and cost all come from the registered crate
                // info.
                TextTopTitle.Value = _local.Localize (_currentCrate.Name);
                TextTopTimer.Value = TimeFormat.FormatTime (_currentCrate.TimeToOpenInSeconds);
                TextGems.Value = _currentCrate.CostToOpen.ToString();
                OpenInteract.Value = true;
            } else
            {
                OpenInteract.Value = false;
                DebugLog.Warning("No crate found.", ELogCategory.Gacha);
            }

            // Built after _crate is set, because each card carries it.
            GenerateBanksList();

            // The crate can be pressed only when it is not already opening; any earlier auto-press
            // coroutine is stopped before a new one starts.
            CrateInteractable.Value = !CrateOpening.Value;
            if (CrateInteractable.Value) {
                if (_autoClickCoroutine != null)
                {
                    StopCoroutine(_autoClickCoroutine);
                }

                _autoClickCoroutine = WaitForDelayAndPressTheCreate();
                StartCoroutine(_autoClickCoroutine);
            }

            _idleState = true;
            // Removed again in OnHide.
            UIManager.Instance.OnAfterViewStateChange += OnAfterViewStateChange;
        }

        private void OnAfterViewStateChange(string old, string current, int layer, object context)
        {
            // Leaving an error or maintenance state deactivates this popup's object.
            if (old.Equals("ERROR") || old.Equals("MAINTENANCE_POPUP"))
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Select is deferred, so the binding gets new card objects each time it enumerates, and
        /// each card reads _crate at that moment.
        /// </summary>
        private void GenerateBanksList()
        {
            BankDataInfo[] playerBanks = _bankFacade.GetAllBanks()
                .OrderBy(i => i.RequiredPlayerLevel)
                .ToArray();

            BanksList.Value = playerBanks.Select(i => new BankCardData
            {
                BankData = i,
                CrateItem = _crate,
                CallCrate = CallCrateToBank,
                OpenCrate = OpenCrateFromBank 
            });
        }

        /// <summary>
        /// Unsubscribes first, then destroys both crate instances (possibly the same object) and
        /// clears the flags so the next OnShow starts fresh.
        /// </summary>
        public override void OnHide() {
            MessageRouter.RemoveListener<RewardDropMessage>(OpenCrateHandler);
            UIManager.Instance.OnAfterViewStateChange -= OnAfterViewStateChange;

            Destroy(_crateModel);
            Destroy(_crateToOpen);

            SetPrizesInactive();

            _crateReadyToPop = false;
            _importedCrateModel = false;
            _crateModel = null;
            _crateToOpen = null;
            _crate = null;
            BanksList.Value = null;

            base.OnHide();
        }

        [UsedImplicitly]
        private void Update() {

            // Runs only after both a drop has arrived and the animator reports readiness to pop.
            if (!_runPrizeAnim || !_crateReadyToPop) {
                return;
            }

            _currentTime += Time.deltaTime;
            if (!(_currentTime > _dropInterval)) {
                return;
            }

            // Each elapsed interval reveals one prize and pops the crate. After the last one, the
            // next interval triggers collect and clears both flags; for example, three drops at
            // 0.5 s end with collect at about 2 s. With zero drops, collect fires on the first
            // interval.
            _currentTime = 0;
            if (_currentIndex < _dropRewardCount) {
                _activePrizes[_currentIndex].gameObject.SetActive(true);
                _activePrizes[_currentIndex].OnShow();
                _currentIndex++;
                if (_crateAnim != null) {
                    _crateAnim.SetTrigger("Pop");
                }
            } else {
                _prefabAnim.SetTrigger("collect");
                _runPrizeAnim = false;
                _crateReadyToPop = false;
            }
        }

        /// <summary>
        /// Discards through the facade only when the crate has a player id, then closes both popup
        /// layers. From the end-match UI it also ends the raid and returns to the city builder.
        /// </summary>
        public void DiscartCrate() {

            if (_currentCrate != null && !string.IsNullOrEmpty(_currentCrate.PlayerId)) {
                _crateFacade.DiscardCrate (_currentCrate.PlayerId);
            }

            UIManager.Instance.DisableLayer (_cratePopupLayer);
            UIManager.Instance.DisableLayer (_noDefendersPopupLayer);

            if (_uiFlowFacade.UiState == UiStateHelper.EndMatch) {
                _matchMakingFacade.RaidEnd (null, false);
                _uiFlowFacade.UiState = UiStateHelper.None;
                _stateManager.RequestStateChange (GameState.CityBuilder);
                _idleState = true;
            }
        }

        /// <summary>
        /// Inside a raid, a tutorial crate is discarded; any other crate must be affordable, else
        /// the store link opens and nothing changes. The raid is then ended and the crate moved to
        /// center; only a tutorial battle continues to also open _currentCrate.
        /// </summary>
        public void OpenInstantCrate() {
            if (_matchMakingFacade.Status == EMatchmakingStatus.Raid)
            {
                if (_currentCrate is Gameplay.TutorialV2.FakeItems.TutorialCrateOverride)
                {
                    _crateFacade.DiscardCrate(_currentCrate.PlayerId, true);
                }
                else
                {
                    // The cost comes from the matchmaking facade by crate id, not from the
                    // displayed TextGems value.
                    int crateCost = _matchMakingFacade.GetCrateCostToOpen(_crate.Id);
                    if (crateCost > _inventory.Currency.Gem)
                    {
                        _storeLinkFacade.LinkToStore(_recipeInstantOpenCrate);
                        return;
                    }
                }

                _uiFlowFacade.CrateUiState = UiStateHelper.EndMatch;

                _matchMakingFacade.RaidEnd(null, true);
                _idleState = false;
                _crateToOpen = _crateModel;
                GoToCenter();

                if (!_matchMakingFacade.IsTutorialBattle)
                {
                    return;
                }
            }

            // Nothing moves unless the crate exists and OpenCrate(true) reports success.
            if (_currentCrate == null || !_currentCrate.OpenCrate(true))
            {
                return;
            }

            if (_uiFlowFacade.UiState == UiStateHelper.EndMatch)
            {
                // Recording end-match as the crate UI state makes Close route to the city builder
                // afterwards.
                _uiFlowFacade.CrateUiState = UiStateHelper.EndMatch;
            }
            
            _idleState = false;
            _crateToOpen = _crateModel;
            GoToCenter();
        }

        /// <summary>
        /// Stops the auto-press so it cannot fire after a manual press, then lowers interactability
        /// on the next frame and moves the crate to the header.
        /// </summary>
        public void GoToHeader() {
            if (_autoClickCoroutine != null)
            {
                StopCoroutine(_autoClickCoroutine);
            }

            EventProxy.InvokeNextFrame(() => CrateInteractable.Value = false);
            if (_prefabAnim != null) {
                _prefabAnim.SetTrigger ("to_popup");
            }
            if (_crate != null)
            {
                StartCoroutine(ActivateJustGotCrateEffect(false));
            }
            MoveCrate (_header, OnCrateOnHeader);
        }

        private void OnCrateOnHeader () {
            // Banks whose first crate slot is in Revenge status, plus banks with any crate slots,
            // count as holding queued defenders.
            var banks = _bankFacade.GetAllBanks ()
            .Where (i => i.CrateSlots ().First ().Status == BankSlotStatus.Revenge)
            .Select (i => i.PlayerItemId);

            int totalCharacters = _inventory.GetItemsByType (EPlayerItemType.Character).Count;
            int totalDefendersQueued = _inventory.GetItemsByType(EPlayerItemType.Building)
                .OfType<PlayerItemBuildingBank>()
                .Where(i => banks.Contains(i.PlayerItemId) || i.PlayerCrateSlots.Any ())
                .Sum(i => i.Defenders.Count);

            bool anyBanksFreeInventory = _bankFacade.GetBanksBySlotStatus(BankSlotStatus.Available).Any();
            // For example, 5 characters with 3 queued defenders leaves 2; with a minimum of 3 and
            // a bank slot available, NO_DEFENDERS is shown.
            if (anyBanksFreeInventory && totalCharacters - totalDefendersQueued < _minCharactersPerTeam) {
                UIManager.Instance.ChangeState ("NO_DEFENDERS");
            }

        }

        /// <summary>
        /// Triggers the open animation on the popup and moves the crate to the open point without a
        /// completion callback.
        /// </summary>
        public void GoToCenter() {
            if (_prefabAnim != null) {
                _prefabAnim.SetTrigger ("open_crate");
            }
            MoveCrate (_open);
        }

        /// <summary>
        /// The callback is cleared before it is invoked, so a callback that starts another move can
        /// set a new one without it being wiped.
        /// </summary>
        public void OnCrateMoveCompleted (Animator parent, AnimatorStateInfo anim, int layer) {
            if (_onComplete != null) {
                var onComplete = _onComplete;
                _onComplete = null;
                onComplete();
            }
        }

        /// <summary>
        /// Animator state callbacks: entering the open state plays the crate's Opened trigger, and
        /// the ready-to-pop state arms the reveal in Update.
        /// </summary>
        public void OnEnterOpenCrate (Animator parent, AnimatorStateInfo anim, int layer) {
            if (_crateAnim != null) {
                _crateAnim.SetTrigger ("Opened");
            }
        }

        public void AnimatorReadyToPop (Animator parent, AnimatorStateInfo anim, int layer) {
            _crateReadyToPop = true;
        }

        public void Close() {
            _idleState = true;
            SetPrizesInactive();

            // A separate bank crate was opened: it is destroyed, the shown crate is restored, and
            // the popup stays open with the bank list rebuilt. Otherwise the popup closes and the
            // UI routes by CrateUiState.
            if (_crateModel != _crateToOpen) {
                GenerateBanksList();
                Destroy (_crateToOpen);
                _crateToOpen = null;

                _crateModel.SetActive (true);
                _crateAnim = _crateModel.GetComponent<Animator> ();
                _prefabAnim.SetTrigger ("in");

                _crateReadyToPop = false;
                _runPrizeAnim = false;
            } else {
                if (_prefabAnim != null) {
                    _prefabAnim.SetTrigger ("out");
                }
                switch (_uiFlowFacade.CrateUiState) {
                    case UiStateHelper.CratePopup:
                        UIManager.Instance.ChangeState ("CRATES_POPUP");
                        break;
                    case UiStateHelper.EndMatch:
                        UIManager.Instance.DisableLayer (1);
                        _uiFlowFacade.UiState = UiStateHelper.None;
                        _stateManager.RequestStateChange (GameState.CityBuilder);
                        break;
                    case UiStateHelper.CrateShop:
                        UIManager.Instance.DisableLayer (1);
                        // The crates store is selected before the state change, and its name is
                        // also passed as the shop context.
                        var context = Gameplay.Inventory.EStoreIdentifier.Crates;
                        _shopFacade.SelectStore (context);

                        UIManager.Instance.ChangeState ("SHOP_GENERIC", true,
                              new UIContext { { "context", context.ToString () } });
                        break;
                    default:
                        UIManager.Instance.DisableLayer (1);
                        _stateManager.RequestStateChange (GameState.CityBuilder);
                        break;
                }
            }
        }

        /// <summary>
        /// Two pools, one per prefab, each sized to the grid; this must run after _maxCrateRewards
        /// is set.
        /// </summary>
        private void CreatePools() {
            _activePrizes = new List<CrateRewardItemViewModel>();

            _prizePool = new ObjectPool<CrateRewardItemViewModel>(
                () => CreatePoolItem(_itemPrefab),
                FetchPoolItem,
                RecyclePoolItem,
                _maxCrateRewards
            );

            _rarePrizePool = new ObjectPool<CrateRewardItemViewModel>(
                () => CreatePoolItem(_rareItemPrefab),
                FetchPoolItem,
                RecyclePoolItem,
                _maxRareCrateRewards
            );
        }

        /// <summary>
        /// Instantiate names the copy after its prefab, and SetPrizesInactive relies on the prefab
        /// name still being contained in it. Items are parented without keeping world position and
        /// start inactive.
        /// </summary>
        private CrateRewardItemViewModel CreatePoolItem(GameObject prefab) {
            var item = Instantiate(prefab);
            item.gameObject.name += "_pooled";

            var viewModel = item.GetComponent<CrateRewardItemViewModel>();
            item.transform.SetParent(transform, false);
            item.SetActive(false);

            return viewModel;
        }

        /// <summary>
        /// Fetching and recycling both deactivate the item; only Update makes a prize visible.
        /// </summary>
        private void FetchPoolItem(CrateRewardItemViewModel item) {
            item.gameObject.SetActive(false);
        }

        private void RecyclePoolItem(CrateRewardItemViewModel item) {
            item.gameObject.SetActive(false);
        }

        /// <summary>
        /// With a MoveCrate component, the callback waits for OnCrateMoveCompleted; without one, it
        /// runs at once, so callers proceed either way.
        /// </summary>
        private void MoveCrate(Transform target, Action onComplete = null) {
            var script = _crateModel.GetComponent<MoveCrate>();
            if (script != null) {
                _onComplete = onComplete;
                script.MoveToTransform(target);
            } else {
                if (onComplete != null)
                    onComplete();
            }
        }

        /// <summary>
        /// The pool is chosen by name, checking the rare prefab first; a prize matching neither
        /// name is dropped from the list without being recycled.
        /// </summary>
        private void SetPrizesInactive() {
            foreach (var prize in _activePrizes) {
                if (prize.name.Contains(_rareItemPrefab.name)) {
                    _rarePrizePool.RecycleInstance(prize);
                } else if (prize.name.Contains(_itemPrefab.name)) {
                    _prizePool.RecycleInstance(prize);
                }
            }

            _activePrizes.Clear();
        }

        private void OpenCrateHandler(RewardDropMessage msg) {
            _currentIndex = 0;
            _dropRewardCount = 0;
            if (msg.Drops != null) {

                // Drops are clamped to the grid size, so 8 drops with 6 slots shows 6. Character
                // pieces are shown as their character, keeping the amount and special flag;
                // special drops use the rare pool.
                _dropRewardCount = Math.Min (msg.Drops.Count, _maxCrateRewards);
                for (var i = 0; i < _dropRewardCount; i++) {

                    var itemDrop = msg.Drops.ElementAt(i);
                    var gameItem = _gameItem.GetGameItemById(itemDrop.ItemId, GameItemType.Unknown);
                    var finalItemDrop = gameItem.Type == GameItemType.CharacterPiece
                        ? new GIItemDropEntity(((GICharacterPiece) gameItem).CharacterId, itemDrop.Amount, itemDrop.IsSpecialDrop)
                        : itemDrop; 

                    if (finalItemDrop.IsSpecialDrop) {
                        SetupItemDrop(_rarePrizePool.FetchInstance(), finalItemDrop, i);
                    } else {
                        SetupItemDrop(_prizePool.FetchInstance(), finalItemDrop, i);
                    }
                }
            }

            // Set even when Drops is null, so Update then goes straight to collect once ready.
            _runPrizeAnim = true;
        }

        /// <summary>
        /// The index is always below the grid length because of the clamp in OpenCrateHandler.
        /// </summary>
        private void SetupItemDrop(CrateRewardItemViewModel item, GIItemDropEntity itemDrop, int index) {
            item.GetComponentInChildren<UIRewardCard>().gridPoint = _rewardGrid[index];
            item.SetReward(itemDrop);
            _activePrizes.Add(item);
        }

        /// <summary>
        /// Accepted only while idle. It hides the shown crate and opens a separate instance at the
        /// open point; the false return tells the card the popup is busy.
        /// </summary>
        private bool OpenCrateFromBank (GICrate crate) {
            if (_idleState) {
                _idleState = false;
                _prefabAnim.SetTrigger ("open_crate");

                if (_crateModel) {
                    _crateModel.SetActive (false);
                }

                _crateToOpen = Instantiate(_assetFacade.GetCratePrefab(crate));
                _crateToOpen.transform.parent = _open;
                _crateToOpen.SetLayerRecursive (_crateLayer);
                _crateToOpen.transform.localRotation = Quaternion.identity;
                _crateToOpen.transform.localPosition = Vector3.zero;
                _crateToOpen.transform.localScale = Vector3.one;

                _crateAnim = _crateToOpen.GetComponent<Animator> ();
                _crateAnim.SetTrigger ("Opened");

                return true;
            }

            return false;
        }

        /// <summary>
        /// Accepted only while idle; it moves the shown crate to the card's transform and then
        /// prepares the defenders screen.
        /// </summary>
        private bool CallCrateToBank (Transform targetPos) {
            if (_idleState) {
                _idleState = false;
                MoveCrate (targetPos, PrepareToSetDefenders);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Hides the crate, waits _transitionDelay, then closes the popup layer and switches to
        /// SET_DEFENDERS.
        /// </summary>
        private void PrepareToSetDefenders () {
            _crateModel.SetActive (false);
            StartCoroutine (SetDefendersScreen ());
        }

        private IEnumerator SetDefendersScreen () {
            yield return new WaitForSeconds (_transitionDelay);

            UIManager.Instance.DisableLayer (_cratePopupLayer);
            UIManager.Instance.ChangeState ("SET_DEFENDERS");
        }
    }
}

namespace Branevia.Pepe.Business
{
    using System;
    using Branevia.Pepe.Core.PepePlatform.Facade;
    using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
    using UnityEngine;

    /// <summary>
    /// Data for one bank card: the bank, the crate on offer, and callbacks into CratePopupViewModel
    /// that return false when the popup is not idle.
    /// </summary>
    public class BankCardData
    {
        public BankDataInfo BankData { get; set; }
        public GICrate CrateItem { get; set; }
        public Func<Transform, bool> CallCrate;
        public Func<GICrate, bool> OpenCrate;
    }
}
