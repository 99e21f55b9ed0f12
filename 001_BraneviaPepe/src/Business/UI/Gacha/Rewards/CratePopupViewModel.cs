using Branevia.Pepe.Misc;
namespace Branevia.Pepe.Business.UI.Gacha.Rewards {
using Branevia.Pepe.Misc;
    using Branevia.DataStructures;
using Branevia.Pepe.Misc;
    using Branevia.Messaging;
using Branevia.Pepe.Misc;
    using Branevia.MiniJSON;
using Branevia.Pepe.Misc;
    using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Misc;
    using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Misc;
    using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Misc;
    using Branevia.Pepe.Business.Gameplay.StoreLink;
using Branevia.Pepe.Misc;
    using Branevia.Pepe.Business.Management;
using Branevia.Pepe.Misc;
    using Branevia.Pepe.Business.Sound;
using Branevia.Pepe.Misc;
    using Branevia.Pepe.Business.Tutorial;
using Branevia.Pepe.Misc;
    using Branevia.Pepe.Business.UI.Dragon;
using Branevia.Pepe.Misc;
    using Branevia.Pepe.Business.UI.EndMatch;
using Branevia.Pepe.Misc;
    using Branevia.Pepe.Business.UI.Shop;
using Branevia.Pepe.Misc;
    using Branevia.Pepe.Common.AssetFacade;
using Branevia.Pepe.Misc;
    using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Misc;
    using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Misc;
    using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Misc;
    using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Misc;
    using Branevia.Pepe.Core.PepePlatform.Model;
using Branevia.Pepe.Misc;
    using Branevia.Pepe.Core.PepePlatform.Services.Date.Common;
using Branevia.Pepe.Misc;
    using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Misc;
    using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Misc;
    using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.Recipes;
using Branevia.Pepe.Misc;
    using Branevia.UI.Base;
using Branevia.Pepe.Misc;
    using Branevia.Util;
using Branevia.Pepe.Misc;
    using JetBrains.Annotations;
using Branevia.Pepe.Misc;
    using System;
using Branevia.Pepe.Misc;
    using System.Collections;
using Branevia.Pepe.Misc;
    using System.Collections.Generic;
using Branevia.Pepe.Misc;
    using System.Linq;
using Branevia.Pepe.Misc;
    using Branevia.UI.Base.Data;
using Branevia.Pepe.Misc;
    using UnityEngine;
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
    public class CratePopupViewModel : ViewModel {
using Branevia.Pepe.Misc;
        private const int _cratePopupLayer = 1;
using Branevia.Pepe.Misc;
        private const int _noDefendersPopupLayer = 7;
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        public PropertyBinding<bool> CrateOpening;
using Branevia.Pepe.Misc;
        public PropertyBinding<bool> DiscardInteract;
using Branevia.Pepe.Misc;
        public PropertyBinding<bool> OpenInteract;
using Branevia.Pepe.Misc;
        public PropertyBinding<bool> CrateInteractable;
using Branevia.Pepe.Misc;
        public PropertyBinding<string> TextTopTitle;
using Branevia.Pepe.Misc;
        public PropertyBinding<string> TextGems;
using Branevia.Pepe.Misc;
        public PropertyBinding<string> TextTopTimer;
using Branevia.Pepe.Misc;
        public PropertyBinding<IEnumerable<BankCardData>> BanksList;
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        [Header("Rewards")]
using Branevia.Pepe.Misc;
        [SerializeField]
using Branevia.Pepe.Misc;
        private float _dropInterval = .5f;
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        [SerializeField]
using Branevia.Pepe.Misc;
        [UsedImplicitly]
using Branevia.Pepe.Misc;
        private float _transitionDelay = 1.5f;
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        [SerializeField]
using Branevia.Pepe.Misc;
        [Range(0, 10)]
using Branevia.Pepe.Misc;
        [Tooltip("How long we wait for the user's input until the crate is pressed automatically?")]
using Branevia.Pepe.Misc;
        private float _autoClickCrateDelay = 3f;
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        private int _maxCrateRewards;
using Branevia.Pepe.Misc;
        private int _maxRareCrateRewards;
using Branevia.Pepe.Misc;
        private List<CrateRewardItemViewModel> _activePrizes;
using Branevia.Pepe.Misc;
        private ObjectPool<CrateRewardItemViewModel> _prizePool;
using Branevia.Pepe.Misc;
        private ObjectPool<CrateRewardItemViewModel> _rarePrizePool;
using Branevia.Pepe.Misc;
        private GIRecipeInstantOpenCrate _recipeInstantOpenCrate;
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        private GICrate _crate;
using Branevia.Pepe.Misc;
        private GameObject _crateModel;
using Branevia.Pepe.Misc;
        private GameObject _crateToOpen;
using Branevia.Pepe.Misc;
        private Animator _crateAnim;
using Branevia.Pepe.Misc;
        private Animator _prefabAnim;
using Branevia.Pepe.Misc;
        private int _crateLayer;
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        private bool _importedCrateModel;
using Branevia.Pepe.Misc;
        private bool _crateReadyToPop;
using Branevia.Pepe.Misc;
        private bool _runPrizeAnim;
using Branevia.Pepe.Misc;
        private float _currentTime;
using Branevia.Pepe.Misc;
        private int _currentIndex;
using Branevia.Pepe.Misc;
        private int _dropRewardCount;
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        [Header ("Crate Position References")]
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        [SerializeField]
using Branevia.Pepe.Misc;
        [UsedImplicitly]
using Branevia.Pepe.Misc;
        private Transform _holder;
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        [SerializeField]
using Branevia.Pepe.Misc;
        [UsedImplicitly]
using Branevia.Pepe.Misc;
        private Transform _start;
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        [SerializeField]
using Branevia.Pepe.Misc;
        [UsedImplicitly]
using Branevia.Pepe.Misc;
        private Transform _header;
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        [SerializeField]
using Branevia.Pepe.Misc;
        [UsedImplicitly]
using Branevia.Pepe.Misc;
        private Transform _open;
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        [SerializeField]
using Branevia.Pepe.Misc;
        [UsedImplicitly]
using Branevia.Pepe.Misc;
        private GameObject _itemPrefab;
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        [SerializeField]
using Branevia.Pepe.Misc;
        [UsedImplicitly]
using Branevia.Pepe.Misc;
        private GameObject _rareItemPrefab;
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        [SerializeField]
using Branevia.Pepe.Misc;
        [UsedImplicitly]
using Branevia.Pepe.Misc;
        private RectTransform[] _rewardGrid;
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        private Action _onComplete;
using Branevia.Pepe.Misc;
        private bool _idleState;
using Branevia.Pepe.Misc;
        private int _wonCrateEffectAnimKey;
using Branevia.Pepe.Misc;
        private InventoryFacade _inventory;
using Branevia.Pepe.Misc;
        private BankFacade _bankFacade;
using Branevia.Pepe.Misc;
        private CrateFacade _crateFacade;
using Branevia.Pepe.Misc;
        private GachaFacade _gachaFacade;
using Branevia.Pepe.Misc;
        private UiFlowFacade _uiFlowFacade;
using Branevia.Pepe.Misc;
        private LocalizationService _local;
using Branevia.Pepe.Misc;
        private MatchMakingFacade _matchMakingFacade;
using Branevia.Pepe.Misc;
        private CrateDataInfo _currentCrate;
using Branevia.Pepe.Misc;
        private MatchMakingFacade _match;
using Branevia.Pepe.Misc;
        private GameItemFacade _gameItem;
using Branevia.Pepe.Misc;
        private AssetFacade _assetFacade;
using Branevia.Pepe.Misc;
        private PepeStateManager _stateManager;
using Branevia.Pepe.Misc;
        private ShopFacade _shopFacade;
using Branevia.Pepe.Misc;
        private StoreLinkFacade _storeLinkFacade;
using Branevia.Pepe.Misc;
        private int _minCharactersPerTeam;
using Branevia.Pepe.Misc;
        private GlobalTimeFacade _globalTimeFacade;
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        private IEnumerator _autoClickCoroutine;
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        protected override void Awake() {
using Branevia.Pepe.Misc;
            base.Awake();
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
            _inventory = Frictionless.ServiceFactory.Instance.Resolve<InventoryFacade>();
using Branevia.Pepe.Misc;
            _bankFacade = Frictionless.ServiceFactory.Instance.Resolve<BankFacade>();
using Branevia.Pepe.Misc;
            _gachaFacade = Frictionless.ServiceFactory.Instance.Resolve<GachaFacade>();
using Branevia.Pepe.Misc;
            _uiFlowFacade = Frictionless.ServiceFactory.Instance.Resolve<UiFlowFacade>();
using Branevia.Pepe.Misc;
            _crateFacade = Frictionless.ServiceFactory.Instance.Resolve<CrateFacade>();
using Branevia.Pepe.Misc;
            _local = Frictionless.ServiceFactory.Instance.Resolve<LocalizationService>();
using Branevia.Pepe.Misc;
            _matchMakingFacade = Frictionless.ServiceFactory.Instance.Resolve<MatchMakingFacade>();
using Branevia.Pepe.Misc;
            _match = Frictionless.ServiceFactory.Instance.Resolve<MatchMakingFacade>();
using Branevia.Pepe.Misc;
            _gameItem = Frictionless.ServiceFactory.Instance.Resolve<GameItemFacade>();
using Branevia.Pepe.Misc;
            _assetFacade = Frictionless.ServiceFactory.Instance.Resolve<AssetFacade>();
using Branevia.Pepe.Misc;
            _stateManager = Frictionless.ServiceFactory.Instance.Resolve<PepeStateManager>();
using Branevia.Pepe.Misc;
            _shopFacade = Frictionless.ServiceFactory.Instance.Resolve<ShopFacade>();
using Branevia.Pepe.Misc;
            _storeLinkFacade = Frictionless.ServiceFactory.Instance.Resolve<StoreLinkFacade>();
using Branevia.Pepe.Misc;
            _globalTimeFacade = Frictionless.ServiceFactory.Instance.Resolve<GlobalTimeFacade>();
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
            _wonCrateEffectAnimKey = Animator.StringToHash("Won_Crate_Effect");
using Branevia.Pepe.Misc;
            _minCharactersPerTeam = _matchMakingFacade.BattleConfig.MinCharactersPerTeam;
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
            MessageRouter.AddListener<SetCratePopupModel>(SetCrateModel);
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
            _crateLayer = LayerMask.NameToLayer("UI");
using Branevia.Pepe.Misc;
            _prefabAnim = GetComponent<Animator> ();
using Branevia.Pepe.Misc;
            // One pooled item per grid slot for each pool; drops beyond this count are never
using Branevia.Pepe.Misc;
            // shown.
using Branevia.Pepe.Misc;
            _maxCrateRewards = _rewardGrid.Length;
using Branevia.Pepe.Misc;
            _maxRareCrateRewards = _maxCrateRewards;
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
            CreatePools();
using Branevia.Pepe.Misc;
        }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        [UsedImplicitly]
using Branevia.Pepe.Misc;
        private void OnDestroy()
using Branevia.Pepe.Misc;
        {
using Branevia.Pepe.Misc;
            MessageRouter.RemoveListener<SetCratePopupModel>(SetCrateModel);
using Branevia.Pepe.Misc;
        }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        /// <summary>
using Branevia.Pepe.Misc;
        /// The model may arrive before the popup shows; the flag makes OnShow and CheckCrateOnHold
using Branevia.Pepe.Misc;
        /// adopt it instead of spawning one.
using Branevia.Pepe.Misc;
        /// </summary>
using Branevia.Pepe.Misc;
        private void SetCrateModel (SetCratePopupModel obj) {
using Branevia.Pepe.Misc;
            _crateModel = obj.CrateModel;
using Branevia.Pepe.Misc;
            _crateAnim = _crateModel.GetComponent<Animator> ();
using Branevia.Pepe.Misc;
            _crateAnim.SetBool ("Won_Crate_Effect", true);
using Branevia.Pepe.Misc;
            _importedCrateModel = true;
using Branevia.Pepe.Misc;
        }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        private void SetCrateModelPosition () {
using Branevia.Pepe.Misc;
            if (_holder != null)
using Branevia.Pepe.Misc;
            {
using Branevia.Pepe.Misc;
                _crateModel.transform.parent = _holder;
using Branevia.Pepe.Misc;
            }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
            _crateModel.SetLayerRecursive (_crateLayer);
using Branevia.Pepe.Misc;
            _crateModel.transform.localRotation = Quaternion.identity;
using Branevia.Pepe.Misc;
            _crateModel.transform.localPosition = Vector3.zero;
using Branevia.Pepe.Misc;
            _crateModel.transform.localScale = Vector3.one;
using Branevia.Pepe.Misc;
            _crateAnim = _crateModel.GetComponent<Animator> ();
using Branevia.Pepe.Misc;
        }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        public void CheckCrateOnHold (Animator parent, AnimatorStateInfo anim, int layer) {
using Branevia.Pepe.Misc;
            // Called from an animator state; only an imported model needs placing, and the flag is
using Branevia.Pepe.Misc;
            // cleared so it happens once.
using Branevia.Pepe.Misc;
            if (!_importedCrateModel ) {
using Branevia.Pepe.Misc;
                return;
using Branevia.Pepe.Misc;
            }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
            SetCrateModelPosition ();
using Branevia.Pepe.Misc;
            _importedCrateModel = false;
using Branevia.Pepe.Misc;
            _crateAnim.enabled = true;
using Branevia.Pepe.Misc;
        }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        protected IEnumerator ActivateJustGotCrateEffect (bool value) {
using Branevia.Pepe.Misc;
            // Waits until the crate animator is initialized and its object active, because SetBool
using Branevia.Pepe.Misc;
            // before that may not take effect.
using Branevia.Pepe.Misc;
            yield return new WaitUntil (() => _crateAnim.isInitialized && _crateAnim.gameObject.activeSelf);
using Branevia.Pepe.Misc;
            _crateAnim.SetBool (_wonCrateEffectAnimKey, value);
using Branevia.Pepe.Misc;
        }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        private IEnumerator WaitForDelayAndPressTheCreate () {
using Branevia.Pepe.Misc;
            yield return new WaitForSeconds (_autoClickCrateDelay);
using Branevia.Pepe.Misc;
            GoToHeader ();
using Branevia.Pepe.Misc;
        }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        public override void OnShow() {
using Branevia.Pepe.Misc;
            base.OnShow();
using Branevia.Pepe.Misc;
            SetPrizesInactive();
using Branevia.Pepe.Misc;
            // An already opening crate takes priority over a freshly won one. With neither, a
using Branevia.Pepe.Misc;
            // raid's target or safe replacement crate is shown instead.
using Branevia.Pepe.Misc;
            CrateDataInfo crate = _crateFacade.OpeningCrate ?? _crateFacade.NewCrate;
using Branevia.Pepe.Misc;
            if (crate != null)
using Branevia.Pepe.Misc;
            {
using Branevia.Pepe.Misc;
                _crate = crate.GameItem;
using Branevia.Pepe.Misc;
                // A model sent earlier through SetCratePopupModel is reused instead of spawning a
using Branevia.Pepe.Misc;
                // new prefab; it is placed later by CheckCrateOnHold.
using Branevia.Pepe.Misc;
                if (!_importedCrateModel)
using Branevia.Pepe.Misc;
                {
using Branevia.Pepe.Misc;
                    _crateModel = Instantiate(_assetFacade.GetCratePrefab(_crate));
using Branevia.Pepe.Misc;
                }
using Branevia.Pepe.Misc;
            }
using Branevia.Pepe.Misc;
            else if (_match.Status != EMatchmakingStatus.None)
using Branevia.Pepe.Misc;
            {
using Branevia.Pepe.Misc;
                string crateId = _match.IsAttackingSafe ? _match.SafeReplacementCrateId : _match.SelectedRaidTarget.Crate.Id;
using Branevia.Pepe.Misc;
                
using Branevia.Pepe.Misc;
                _crate = (GICrate)_gameItem.GetGameItemById(crateId, GameItemType.Crate);
using Branevia.Pepe.Misc;
                if (!_importedCrateModel)
using Branevia.Pepe.Misc;
                {
using Branevia.Pepe.Misc;
                    _crateModel = Instantiate(_assetFacade.GetCratePrefab(_crate));
using Branevia.Pepe.Misc;
                }
using Branevia.Pepe.Misc;
            }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
            CrateOpening.Value = _crateFacade.OpeningCrate != null;
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
            // Positioning and entry animation here apply only to a model this method spawned.
using Branevia.Pepe.Misc;
            if (!_importedCrateModel)
using Branevia.Pepe.Misc;
            {
using Branevia.Pepe.Misc;
                SetCrateModelPosition();
using Branevia.Pepe.Misc;
                // A crate already opening skips the header stage and goes straight to the open
using Branevia.Pepe.Misc;
                // spot.
using Branevia.Pepe.Misc;
                if (CrateOpening.Value)
using Branevia.Pepe.Misc;
                {
using Branevia.Pepe.Misc;
                    _crateToOpen = _crateModel;
using Branevia.Pepe.Misc;
                    _crateAnim.SetTrigger("opened");
using Branevia.Pepe.Misc;
                    GoToCenter();
using Branevia.Pepe.Misc;
                }
using Branevia.Pepe.Misc;
                else
using Branevia.Pepe.Misc;
                {
using Branevia.Pepe.Misc;
                    StartCoroutine(ActivateJustGotCrateEffect(true));
using Branevia.Pepe.Misc;
                    MoveCrate(_start);
using Branevia.Pepe.Misc;
                }
using Branevia.Pepe.Misc;
            }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
            // Registered on every show and removed in OnHide, so the handler is attached only
using Branevia.Pepe.Misc;
            // while the popup is visible.
using Branevia.Pepe.Misc;
            MessageRouter.AddListener<RewardDropMessage>(OpenCrateHandler);
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
            _currentCrate = null;
using Branevia.Pepe.Misc;
            DiscardInteract.Value = true;
using Branevia.Pepe.Misc;
            //Gacha rewards popup
using Branevia.Pepe.Misc;
            if (_crateFacade.NewCrate != null) {
using Branevia.Pepe.Misc;
                DebugLog.Message("from try to get new crate from NewCrateMessage", ELogCategory.Gacha);
using Branevia.Pepe.Misc;
                _currentCrate = _crateFacade.NewCrate;
using Branevia.Pepe.Misc;
            } else if (_gachaFacade.LatestDrop != null && _gachaFacade.LatestDrop.ItemType == GameItemType.Crate) {
using Branevia.Pepe.Misc;
                DebugLog.Message("from get latest gacha drop ", ELogCategory.Gacha);
using Branevia.Pepe.Misc;
                PlayerItem crateItem = _inventory.GetItemsByType (EPlayerItemType.Crate)
using Branevia.Pepe.Misc;
                    .FirstOrDefault (i => _gachaFacade.LatestDrop.ModifiedPlayerItemIds.Contains (i.PlayerItemId));
using Branevia.Pepe.Misc;
                if (crateItem != null) {
using Branevia.Pepe.Misc;
                    _currentCrate = _crateFacade.RegisterNewCrate (crateItem as PlayerItemCrate);
using Branevia.Pepe.Misc;
                }
using Branevia.Pepe.Misc;
            }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
            // Raid crates are priced from the matchmaking entry or the safe recipe rather than
using Branevia.Pepe.Misc;
            // from a registered crate.
using Branevia.Pepe.Misc;
            if (_matchMakingFacade.Status == EMatchmakingStatus.Raid && !_matchMakingFacade.IsTutorialBattle) {
using Branevia.Pepe.Misc;
                //button info update
using Branevia.Pepe.Misc;
                if(_match.IsAttackingSafe) {
using Branevia.Pepe.Misc;
                    TextTopTitle.Value = _local.Localize(_crate.Name);
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
                    // TimeToOpenMillis is whole milliseconds; integer division drops the
using Branevia.Pepe.Misc;
                    // remainder, so 90500 ms shows as 90 seconds.
using Branevia.Pepe.Misc;
                    long crateTotalTimeToOpenSeconds = _crate.TimeToOpenMillis / 1000;
using Branevia.Pepe.Misc;
                    int timeSeconds = (int) crateTotalTimeToOpenSeconds;
using Branevia.Pepe.Misc;
                    TextTopTimer.Value = TimeFormat.FormatTime(timeSeconds);
using Branevia.Pepe.Misc;
                    
using Branevia.Pepe.Misc;
                    _recipeInstantOpenCrate = _gameItem.GetGameItemsByType<GIRecipeInstantOpenCrate>()
using Branevia.Pepe.Misc;
                        .FirstOrDefault(i => i.ApplicableTo.Contains(_crate.Id));
using Branevia.Pepe.Misc;
                    if (_recipeInstantOpenCrate != null)
using Branevia.Pepe.Misc;
                    {
using Branevia.Pepe.Misc;
                        GIRecipeIngredient gemIngredient = _recipeInstantOpenCrate.Ingredients.FirstOrDefault(i => i.ItemId == _inventory.Currency.GemId);
using Branevia.Pepe.Misc;
                        if (gemIngredient != null)
using Branevia.Pepe.Misc;
                        {
using Branevia.Pepe.Misc;
                            // The recipe amount may be fractional; rounding up means the displayed
using Branevia.Pepe.Misc;
                            // price is never below the stored one.
using Branevia.Pepe.Misc;
                            int gemValue = Mathf.CeilToInt(gemIngredient.Amount);
using Branevia.Pepe.Misc;
                            TextGems.Value = gemValue.ToString();
using Branevia.Pepe.Misc;
                            OpenInteract.Value = true;
using Branevia.Pepe.Misc;
                        }
using Branevia.Pepe.Misc;
                    }
using Branevia.Pepe.Misc;
                }
using Branevia.Pepe.Misc;
                else 
using Branevia.Pepe.Misc;
                {
using Branevia.Pepe.Misc;
                    MatchmakingEntry entry = _matchMakingFacade.SelectedRaidTarget;
using Branevia.Pepe.Misc;
                    long timeNowMilliseconds = _globalTimeFacade.ServerTime();
using Branevia.Pepe.Misc;
                    // Rounded up so a crate with a fraction of a second left still shows one
using Branevia.Pepe.Misc;
                    // second rather than zero.
using Branevia.Pepe.Misc;
                    int timeRemainingSeconds = Mathf.CeilToInt(entry.CrateRemainingTimeToOpenInSeconds(timeNowMilliseconds));
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
                    TextTopTitle.Value = _local.Localize(entry.Crate.Name);
using Branevia.Pepe.Misc;
                    TextTopTimer.Value = TimeFormat.FormatTime(timeRemainingSeconds);
using Branevia.Pepe.Misc;
                    
using Branevia.Pepe.Misc;
                    // Remaining-time share of the full open time, so the gem price falls as the
using Branevia.Pepe.Misc;
                    // crate nears ready. Example: 1800 of 3600 seconds left with an open cost of
using Branevia.Pepe.Misc;
                    // 75 gives 0.5, and CeilToInt(37.5) shows 38.
using Branevia.Pepe.Misc;
                    float timeRemainingPercent = (float) timeRemainingSeconds / entry.CrateTotalTimeToOpenInSeconds();
using Branevia.Pepe.Misc;
                    int gemCostToOpen = Mathf.CeilToInt(entry.CrateOpenCost * timeRemainingPercent);
using Branevia.Pepe.Misc;
                    TextGems.Value = gemCostToOpen.ToString();
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
                    _recipeInstantOpenCrate = _gameItem.GetGameItemsByType<GIRecipeInstantOpenCrate>()
using Branevia.Pepe.Misc;
                        .FirstOrDefault(i => i.ApplicableTo.Contains(_crate.Id));
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
                    // Opening is enabled even when no instant-open recipe is found for this crate.
using Branevia.Pepe.Misc;
                    OpenInteract.Value = true;
using Branevia.Pepe.Misc;
                }
using Branevia.Pepe.Misc;
            } else if (_currentCrate != null) 
using Branevia.Pepe.Misc;
            {
using Branevia.Pepe.Misc;
                TextTopTitle.Value = _local.Localize (_currentCrate.Name);
using Branevia.Pepe.Misc;
                TextTopTimer.Value = TimeFormat.FormatTime (_currentCrate.TimeToOpenInSeconds);
using Branevia.Pepe.Misc;
                TextGems.Value = _currentCrate.CostToOpen.ToString();
using Branevia.Pepe.Misc;
                OpenInteract.Value = true;
using Branevia.Pepe.Misc;
            } else
using Branevia.Pepe.Misc;
            {
using Branevia.Pepe.Misc;
                OpenInteract.Value = false;
using Branevia.Pepe.Misc;
                DebugLog.Warning("No crate found.", ELogCategory.Gacha);
using Branevia.Pepe.Misc;
            }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
            GenerateBanksList();
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
            // The auto-press timer runs only when the crate can still be tapped; a crate already
using Branevia.Pepe.Misc;
            // opening gets no timer.
using Branevia.Pepe.Misc;
            CrateInteractable.Value = !CrateOpening.Value;
using Branevia.Pepe.Misc;
            if (CrateInteractable.Value) {
using Branevia.Pepe.Misc;
                // Stopping any earlier timer keeps a repeated show from pressing the crate twice.
using Branevia.Pepe.Misc;
                if (_autoClickCoroutine != null)
using Branevia.Pepe.Misc;
                {
using Branevia.Pepe.Misc;
                    StopCoroutine(_autoClickCoroutine);
using Branevia.Pepe.Misc;
                }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
                _autoClickCoroutine = WaitForDelayAndPressTheCreate();
using Branevia.Pepe.Misc;
                StartCoroutine(_autoClickCoroutine);
using Branevia.Pepe.Misc;
            }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
            _idleState = true;
using Branevia.Pepe.Misc;
            UIManager.Instance.OnAfterViewStateChange += OnAfterViewStateChange;
using Branevia.Pepe.Misc;
        }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        private void OnAfterViewStateChange(string old, string current, int layer, UIContext context)
using Branevia.Pepe.Misc;
        {
using Branevia.Pepe.Misc;
            // Leaving an error or maintenance screen hides this popup so it is not left showing
using Branevia.Pepe.Misc;
            // behind the next state.
using Branevia.Pepe.Misc;
            if (old.Equals("ERROR") || old.Equals("MAINTENANCE_POPUP"))
using Branevia.Pepe.Misc;
            {
using Branevia.Pepe.Misc;
                gameObject.SetActive(false);
using Branevia.Pepe.Misc;
            }
using Branevia.Pepe.Misc;
        }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        private void GenerateBanksList()
using Branevia.Pepe.Misc;
        {
using Branevia.Pepe.Misc;
            // Banks are ordered by required player level, so the cards appear in unlock order.
using Branevia.Pepe.Misc;
            BankDataInfo[] playerBanks = _bankFacade.GetAllBanks()
using Branevia.Pepe.Misc;
                .OrderBy(i => i.RequiredPlayerLevel)
using Branevia.Pepe.Misc;
                .ToArray();
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
            BanksList.Value = playerBanks.Select(i => new BankCardData
using Branevia.Pepe.Misc;
            {
using Branevia.Pepe.Misc;
                BankData = i,
using Branevia.Pepe.Misc;
                CrateItem = _crate,
using Branevia.Pepe.Misc;
                CallCrate = CallCrateToBank,
using Branevia.Pepe.Misc;
                OpenCrate = OpenCrateFromBank 
using Branevia.Pepe.Misc;
            });
using Branevia.Pepe.Misc;
        }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        public override void OnHide() {
using Branevia.Pepe.Misc;
            MessageRouter.RemoveListener<RewardDropMessage>(OpenCrateHandler);
using Branevia.Pepe.Misc;
            UIManager.Instance.OnAfterViewStateChange -= OnAfterViewStateChange;
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
            // Both objects are destroyed; when they are the same object, the second call targets
using Branevia.Pepe.Misc;
            // one already scheduled for destruction.
using Branevia.Pepe.Misc;
            Destroy(_crateModel);
using Branevia.Pepe.Misc;
            Destroy(_crateToOpen);
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
            SetPrizesInactive();
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
            _crateReadyToPop = false;
using Branevia.Pepe.Misc;
            _importedCrateModel = false;
using Branevia.Pepe.Misc;
            _crateModel = null;
using Branevia.Pepe.Misc;
            _crateToOpen = null;
using Branevia.Pepe.Misc;
            _crate = null;
using Branevia.Pepe.Misc;
            BanksList.Value = null;
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
            base.OnHide();
using Branevia.Pepe.Misc;
        }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        [UsedImplicitly]
using Branevia.Pepe.Misc;
        private void Update() {
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
            // Both the reward message and the animator's ready-to-pop callback must have arrived,
using Branevia.Pepe.Misc;
            // in either order, before drops start appearing.
using Branevia.Pepe.Misc;
            if (!_runPrizeAnim || !_crateReadyToPop) {
using Branevia.Pepe.Misc;
                return;
using Branevia.Pepe.Misc;
            }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
            _currentTime += Time.deltaTime;
using Branevia.Pepe.Misc;
            // Drops are released one per _dropInterval; the timer resets after each so a long
using Branevia.Pepe.Misc;
            // frame still yields only one drop.
using Branevia.Pepe.Misc;
            if (!(_currentTime > _dropInterval)) {
using Branevia.Pepe.Misc;
                return;
using Branevia.Pepe.Misc;
            }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
            _currentTime = 0;
using Branevia.Pepe.Misc;
            if (_currentIndex < _dropRewardCount) {
using Branevia.Pepe.Misc;
                _activePrizes[_currentIndex].gameObject.SetActive(true);
using Branevia.Pepe.Misc;
                _activePrizes[_currentIndex].OnShow();
using Branevia.Pepe.Misc;
                _currentIndex++;
using Branevia.Pepe.Misc;
                if (_crateAnim != null) {
using Branevia.Pepe.Misc;
                    _crateAnim.SetTrigger("Pop");
using Branevia.Pepe.Misc;
                }
using Branevia.Pepe.Misc;
            } else {
using Branevia.Pepe.Misc;
                _prefabAnim.SetTrigger("collect");
using Branevia.Pepe.Misc;
                _runPrizeAnim = false;
using Branevia.Pepe.Misc;
                _crateReadyToPop = false;
using Branevia.Pepe.Misc;
            }
using Branevia.Pepe.Misc;
        }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        /// <summary>
using Branevia.Pepe.Misc;
        /// Only crates with a player ID are discarded on the server; the popup layers close either
using Branevia.Pepe.Misc;
        /// way.
using Branevia.Pepe.Misc;
        /// </summary>
using Branevia.Pepe.Misc;
        public void DiscartCrate() {
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
            if (_currentCrate != null && !string.IsNullOrEmpty(_currentCrate.PlayerId)) {
using Branevia.Pepe.Misc;
                _crateFacade.DiscardCrate (_currentCrate.PlayerId);
using Branevia.Pepe.Misc;
            }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
            UIManager.Instance.DisableLayer (_cratePopupLayer);
using Branevia.Pepe.Misc;
            UIManager.Instance.DisableLayer (_noDefendersPopupLayer);
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
            // Discarding at the end of a match also ends the raid and returns to the city builder.
using Branevia.Pepe.Misc;
            if (_uiFlowFacade.UiState == UiStateHelper.EndMatch) {
using Branevia.Pepe.Misc;
                _matchMakingFacade.RaidEnd (null, false);
using Branevia.Pepe.Misc;
                _uiFlowFacade.UiState = UiStateHelper.None;
using Branevia.Pepe.Misc;
                _stateManager.RequestStateChange (GameState.CityBuilder);
using Branevia.Pepe.Misc;
                _idleState = true;
using Branevia.Pepe.Misc;
            }
using Branevia.Pepe.Misc;
        }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        public void OpenInstantCrate() {
using Branevia.Pepe.Misc;
            if (_matchMakingFacade.Status == EMatchmakingStatus.Raid)
using Branevia.Pepe.Misc;
            {
using Branevia.Pepe.Misc;
                // A tutorial crate is discarded instead of being paid for.
using Branevia.Pepe.Misc;
                if (_currentCrate is Gameplay.TutorialV2.FakeItems.TutorialCrateOverride)
using Branevia.Pepe.Misc;
                {
using Branevia.Pepe.Misc;
                    _crateFacade.DiscardCrate(_currentCrate.PlayerId, true);
using Branevia.Pepe.Misc;
                }
using Branevia.Pepe.Misc;
                else
using Branevia.Pepe.Misc;
                {
using Branevia.Pepe.Misc;
                    int crateCost = _matchMakingFacade.GetCrateCostToOpen(_crate.Id);
using Branevia.Pepe.Misc;
                    // With too few gems the player is sent to the store and the crate stays
using Branevia.Pepe.Misc;
                    // closed.
using Branevia.Pepe.Misc;
                    if (crateCost > _inventory.Currency.Gem)
using Branevia.Pepe.Misc;
                    {
using Branevia.Pepe.Misc;
                        _storeLinkFacade.LinkToStore(_recipeInstantOpenCrate);
using Branevia.Pepe.Misc;
                        return;
using Branevia.Pepe.Misc;
                    }
using Branevia.Pepe.Misc;
                }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
                _uiFlowFacade.CrateUiState = UiStateHelper.EndMatch;
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
                _matchMakingFacade.RaidEnd(null, true);
using Branevia.Pepe.Misc;
                _crateToOpen = _crateModel;
using Branevia.Pepe.Misc;
                GoToCenter();
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
                // Outside the tutorial a raid crate is opened by RaidEnd, so the local open below
using Branevia.Pepe.Misc;
                // must not run as well.
using Branevia.Pepe.Misc;
                if (!_matchMakingFacade.IsTutorialBattle)
using Branevia.Pepe.Misc;
                {
using Branevia.Pepe.Misc;
                    return;
using Branevia.Pepe.Misc;
                }
using Branevia.Pepe.Misc;
            }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
            // Nothing moves unless the crate open request reports success.
using Branevia.Pepe.Misc;
            if (_currentCrate == null || !_currentCrate.OpenCrate(true))
using Branevia.Pepe.Misc;
            {
using Branevia.Pepe.Misc;
                return;
using Branevia.Pepe.Misc;
            }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
            if (_uiFlowFacade.UiState == UiStateHelper.EndMatch)
using Branevia.Pepe.Misc;
            {
using Branevia.Pepe.Misc;
                _uiFlowFacade.CrateUiState = UiStateHelper.EndMatch;
using Branevia.Pepe.Misc;
            }
using Branevia.Pepe.Misc;
            
using Branevia.Pepe.Misc;
            _crateToOpen = _crateModel;
using Branevia.Pepe.Misc;
            GoToCenter();
using Branevia.Pepe.Misc;
        }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        public void GoToHeader() {
using Branevia.Pepe.Misc;
            if (_autoClickCoroutine != null)
using Branevia.Pepe.Misc;
            {
using Branevia.Pepe.Misc;
                StopCoroutine(_autoClickCoroutine);
using Branevia.Pepe.Misc;
            }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
            // Deferred one frame, presumably so the tap that triggered this is handled before the
using Branevia.Pepe.Misc;
            // crate becomes non-interactable.
using Branevia.Pepe.Misc;
            EventProxy.InvokeNextFrame(() => CrateInteractable.Value = false);
using Branevia.Pepe.Misc;
            if (_prefabAnim != null) {
using Branevia.Pepe.Misc;
                _prefabAnim.SetTrigger ("to_popup");
using Branevia.Pepe.Misc;
            }
using Branevia.Pepe.Misc;
            if (_crate != null)
using Branevia.Pepe.Misc;
            {
using Branevia.Pepe.Misc;
                StartCoroutine(ActivateJustGotCrateEffect(false));
using Branevia.Pepe.Misc;
            }
using Branevia.Pepe.Misc;
            MoveCrate (_header, OnCrateOnHeader);
using Branevia.Pepe.Misc;
        }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        private void OnCrateOnHeader () {
using Branevia.Pepe.Misc;
            var banks = _bankFacade.GetAllBanks ()
using Branevia.Pepe.Misc;
            .Where (i => i.CrateSlots ().First ().Status == BankSlotStatus.Revenge)
using Branevia.Pepe.Misc;
            .Select (i => i.PlayerId);
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
            int totalCharacters = _inventory.GetItemsByType (EPlayerItemType.Character).Count;
using Branevia.Pepe.Misc;
            int totalDefendersQueued = _inventory.GetItemsByType(EPlayerItemType.Building)
using Branevia.Pepe.Misc;
                .OfType<PlayerItemBuildingBank>()
using Branevia.Pepe.Misc;
                .Where(i => banks.Contains(i.PlayerItemId) || i.PlayerCrateSlots.Any ())
using Branevia.Pepe.Misc;
                .Sum(i => i.Defenders.Count);
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
            // Sum of defenders on banks awaiting revenge or holding crates counts as already
using Branevia.Pepe.Misc;
            // committed.
using Branevia.Pepe.Misc;
            bool anyBanksFreeInventory = _bankFacade.GetBanksBySlotStatus(BankSlotStatus.Available).Any();
using Branevia.Pepe.Misc;
            // The defenders warning appears only if a bank slot is free and the characters not
using Branevia.Pepe.Misc;
            // already queued as defenders fall short of a team.
using Branevia.Pepe.Misc;
            if (anyBanksFreeInventory && totalCharacters - totalDefendersQueued < _minCharactersPerTeam) {
using Branevia.Pepe.Misc;
                UIManager.Instance.ChangeState ("NO_DEFENDERS");
using Branevia.Pepe.Misc;
            }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        public void GoToCenter() {
using Branevia.Pepe.Misc;
            if (_prefabAnim != null) {
using Branevia.Pepe.Misc;
                _prefabAnim.SetTrigger ("open_crate");
using Branevia.Pepe.Misc;
            }
using Branevia.Pepe.Misc;
            MoveCrate (_open);
using Branevia.Pepe.Misc;
        }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        public void OnCrateMoveCompleted (Animator parent, AnimatorStateInfo anim, int layer) {
using Branevia.Pepe.Misc;
            if (_onComplete != null) {
using Branevia.Pepe.Misc;
                // Cleared before invoking so a callback that starts another move can set a new
using Branevia.Pepe.Misc;
                // completion without it being wiped afterward.
using Branevia.Pepe.Misc;
                var temp = _onComplete;
using Branevia.Pepe.Misc;
                _onComplete = null;
using Branevia.Pepe.Misc;
                temp();
using Branevia.Pepe.Misc;
            }
using Branevia.Pepe.Misc;
        }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        public void OnEnterOpenCrate (Animator parent, AnimatorStateInfo anim, int layer) {
using Branevia.Pepe.Misc;
            if (_crateAnim != null) {
using Branevia.Pepe.Misc;
                _crateAnim.SetTrigger ("Opened");
using Branevia.Pepe.Misc;
            }
using Branevia.Pepe.Misc;
        }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        public void AnimatorReadyToPop (Animator parent, AnimatorStateInfo anim, int layer) {
using Branevia.Pepe.Misc;
            _crateReadyToPop = true;
using Branevia.Pepe.Misc;
        }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        public void Close() {
using Branevia.Pepe.Misc;
            _idleState = true;
using Branevia.Pepe.Misc;
            SetPrizesInactive();
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
            // A different object is being opened only when a bank crate was spawned by
using Branevia.Pepe.Misc;
            // OpenCrateFromBank; then the popup returns to the won crate instead of leaving.
using Branevia.Pepe.Misc;
            if (_crateModel != _crateToOpen) {
using Branevia.Pepe.Misc;
                GenerateBanksList();
using Branevia.Pepe.Misc;
                Destroy (_crateToOpen);
using Branevia.Pepe.Misc;
                _crateToOpen = null;
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
                // The won crate was hidden when the bank crate spawned; it is shown again and
using Branevia.Pepe.Misc;
                // becomes the animator target.
using Branevia.Pepe.Misc;
                _crateModel.SetActive (true);
using Branevia.Pepe.Misc;
                _crateAnim = _crateModel.GetComponent<Animator> ();
using Branevia.Pepe.Misc;
                _prefabAnim.SetTrigger ("in");
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
                _crateReadyToPop = false;
using Branevia.Pepe.Misc;
                _runPrizeAnim = false;
using Branevia.Pepe.Misc;
            } else {
using Branevia.Pepe.Misc;
                if (_prefabAnim != null) {
using Branevia.Pepe.Misc;
                    _prefabAnim.SetTrigger ("out");
using Branevia.Pepe.Misc;
                }
using Branevia.Pepe.Misc;
                // When the won crate itself was opened, the next screen depends on where the crate
using Branevia.Pepe.Misc;
                // flow started.
using Branevia.Pepe.Misc;
                switch (_uiFlowFacade.CrateUiState) {
using Branevia.Pepe.Misc;
                    case UiStateHelper.CratePopup:
using Branevia.Pepe.Misc;
                        UIManager.Instance.ChangeState ("CRATES_POPUP");
using Branevia.Pepe.Misc;
                        break;
using Branevia.Pepe.Misc;
                    case UiStateHelper.EndMatch:
using Branevia.Pepe.Misc;
                        UIManager.Instance.DisableLayer (1);
using Branevia.Pepe.Misc;
                        _uiFlowFacade.UiState = UiStateHelper.None;
using Branevia.Pepe.Misc;
                        _stateManager.RequestStateChange (GameState.CityBuilder);
using Branevia.Pepe.Misc;
                        break;
using Branevia.Pepe.Misc;
                    case UiStateHelper.CrateShop:
using Branevia.Pepe.Misc;
                        UIManager.Instance.DisableLayer (1);
using Branevia.Pepe.Misc;
                        var context = EStoreIdentifier.Crates;
using Branevia.Pepe.Misc;
                        _shopFacade.SelectStore (context);
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
                        UIManager.Instance.ChangeState ("SHOP_GENERIC", true,
using Branevia.Pepe.Misc;
                              new UIContext { { "context", context.ToString () } });
using Branevia.Pepe.Misc;
                        break;
using Branevia.Pepe.Misc;
                    default:
using Branevia.Pepe.Misc;
                        UIManager.Instance.DisableLayer (1);
using Branevia.Pepe.Misc;
                        _stateManager.RequestStateChange (GameState.CityBuilder);
using Branevia.Pepe.Misc;
                        break;
using Branevia.Pepe.Misc;
                }
using Branevia.Pepe.Misc;
            }
using Branevia.Pepe.Misc;
        }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        private void CreatePools() {
using Branevia.Pepe.Misc;
            _activePrizes = new List<CrateRewardItemViewModel>();
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
            _prizePool = new ObjectPool<CrateRewardItemViewModel>(
using Branevia.Pepe.Misc;
                () => CreatePoolItem(_itemPrefab),
using Branevia.Pepe.Misc;
                FetchPoolItem,
using Branevia.Pepe.Misc;
                RecyclePoolItem,
using Branevia.Pepe.Misc;
                _maxCrateRewards
using Branevia.Pepe.Misc;
            );
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
            _rarePrizePool = new ObjectPool<CrateRewardItemViewModel>(
using Branevia.Pepe.Misc;
                () => CreatePoolItem(_rareItemPrefab),
using Branevia.Pepe.Misc;
                FetchPoolItem,
using Branevia.Pepe.Misc;
                RecyclePoolItem,
using Branevia.Pepe.Misc;
                _maxRareCrateRewards
using Branevia.Pepe.Misc;
            );
using Branevia.Pepe.Misc;
        }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        private CrateRewardItemViewModel CreatePoolItem(GameObject prefab) {
using Branevia.Pepe.Misc;
            var item = Instantiate(prefab);
using Branevia.Pepe.Misc;
            item.gameObject.name += "_pooled";
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
            var viewModel = item.GetComponent<CrateRewardItemViewModel>();
using Branevia.Pepe.Misc;
            item.transform.SetParent(transform, false);
using Branevia.Pepe.Misc;
            item.SetActive(false);
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
            return viewModel;
using Branevia.Pepe.Misc;
        }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        /// <summary>
using Branevia.Pepe.Misc;
        /// Items are handed out inactive; Update activates each one when its drop time comes.
using Branevia.Pepe.Misc;
        /// </summary>
using Branevia.Pepe.Misc;
        private void FetchPoolItem(CrateRewardItemViewModel item) {
using Branevia.Pepe.Misc;
            item.gameObject.SetActive(false);
using Branevia.Pepe.Misc;
        }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        private void RecyclePoolItem(CrateRewardItemViewModel item) {
using Branevia.Pepe.Misc;
            item.gameObject.SetActive(false);
using Branevia.Pepe.Misc;
        }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        /// <summary>
using Branevia.Pepe.Misc;
        /// Without a MoveCrate component the move is skipped and the callback runs at once, so the
using Branevia.Pepe.Misc;
        /// flow never stalls.
using Branevia.Pepe.Misc;
        /// </summary>
using Branevia.Pepe.Misc;
        private void MoveCrate(Transform target, Action onComplete = null) {
using Branevia.Pepe.Misc;
            var script = _crateModel.GetComponent<MoveCrate>();
using Branevia.Pepe.Misc;
            if (script != null) {
using Branevia.Pepe.Misc;
                _onComplete = onComplete;
using Branevia.Pepe.Misc;
                script.MoveToTransform(target);
using Branevia.Pepe.Misc;
            } else {
using Branevia.Pepe.Misc;
                if (onComplete != null)
using Branevia.Pepe.Misc;
                    onComplete();
using Branevia.Pepe.Misc;
            }
using Branevia.Pepe.Misc;
        }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        private void SetPrizesInactive() {
using Branevia.Pepe.Misc;
            foreach (var prize in _activePrizes) {
using Branevia.Pepe.Misc;
                // Rare is checked first so a prize whose name contains both prefab names goes back
using Branevia.Pepe.Misc;
                // to the rare pool. A prize matching neither name is only dropped from the list,
using Branevia.Pepe.Misc;
                // never recycled.
using Branevia.Pepe.Misc;
                if (prize.name.Contains(_rareItemPrefab.name)) {
using Branevia.Pepe.Misc;
                    _rarePrizePool.RecycleInstance(prize);
using Branevia.Pepe.Misc;
                } else if (prize.name.Contains(_itemPrefab.name)) {
using Branevia.Pepe.Misc;
                    _prizePool.RecycleInstance(prize);
using Branevia.Pepe.Misc;
                }
using Branevia.Pepe.Misc;
            }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
            _activePrizes.Clear();
using Branevia.Pepe.Misc;
        }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        private void OpenCrateHandler(RewardDropMessage msg) {
using Branevia.Pepe.Misc;
            _currentIndex = 0;
using Branevia.Pepe.Misc;
            _dropRewardCount = 0;
using Branevia.Pepe.Misc;
            if (msg.Drops != null) {
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
                // Capped at the reward grid size because SetupItemDrop indexes _rewardGrid by drop
using Branevia.Pepe.Misc;
                // position; extra drops beyond the grid are not shown at all.
using Branevia.Pepe.Misc;
                _dropRewardCount = Math.Min (msg.Drops.Count, _maxCrateRewards);
using Branevia.Pepe.Misc;
                for (var i = 0; i < _dropRewardCount; i++) {
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
                    var itemDrop = msg.Drops.ElementAt(i);
using Branevia.Pepe.Misc;
                    var gameItem = _gameItem.GetGameItemById(itemDrop.ItemId, GameItemType.Unknown);
using Branevia.Pepe.Misc;
                    // Character pieces are shown as their character, keeping the drop amount and
using Branevia.Pepe.Misc;
                    // special flag, so the card renders the character rather than the piece item.
using Branevia.Pepe.Misc;
                    var finalItemDrop = gameItem.Type == GameItemType.CharacterPiece
using Branevia.Pepe.Misc;
                        ? new GIItemDropEntity(((GICharacterPiece) gameItem).CharacterId, itemDrop.Amount, itemDrop.IsSpecialDrop)
using Branevia.Pepe.Misc;
                        : itemDrop; 
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
                    // Special drops take the rare prefab pool; SetPrizesInactive later routes each
using Branevia.Pepe.Misc;
                    // prize back by matching its name against the prefab names.
using Branevia.Pepe.Misc;
                    if (finalItemDrop.IsSpecialDrop) {
using Branevia.Pepe.Misc;
                        SetupItemDrop(_rarePrizePool.FetchInstance(), finalItemDrop, i);
using Branevia.Pepe.Misc;
                    } else {
using Branevia.Pepe.Misc;
                        SetupItemDrop(_prizePool.FetchInstance(), finalItemDrop, i);
using Branevia.Pepe.Misc;
                    }
using Branevia.Pepe.Misc;
                }
using Branevia.Pepe.Misc;
            }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
            _runPrizeAnim = true;
using Branevia.Pepe.Misc;
        }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        private void SetupItemDrop(CrateRewardItemViewModel item, GIItemDropEntity itemDrop, int index) {
using Branevia.Pepe.Misc;
            item.GetComponentInChildren<UIRewardCard>().gridPoint = _rewardGrid[index];
using Branevia.Pepe.Misc;
            item.SetReward(itemDrop);
using Branevia.Pepe.Misc;
            _activePrizes.Add(item);
using Branevia.Pepe.Misc;
        }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        /// <summary>
using Branevia.Pepe.Misc;
        /// _idleState allows a single bank action until Close, a discard or the next show resets
using Branevia.Pepe.Misc;
        /// it, so double taps are rejected.
using Branevia.Pepe.Misc;
        /// </summary>
using Branevia.Pepe.Misc;
        private bool OpenCrateFromBank (GICrate crate) {
using Branevia.Pepe.Misc;
            if (_idleState) {
using Branevia.Pepe.Misc;
                _idleState = false;
using Branevia.Pepe.Misc;
                _prefabAnim.SetTrigger ("open_crate");
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
                if (_crateModel) {
using Branevia.Pepe.Misc;
                    _crateModel.SetActive (false);
using Branevia.Pepe.Misc;
                }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
                _crateToOpen = Instantiate(_assetFacade.GetCratePrefab(crate));
using Branevia.Pepe.Misc;
                // The bank crate is placed at the open spot directly, without moving through
using Branevia.Pepe.Misc;
                // MoveCrate.
using Branevia.Pepe.Misc;
                _crateToOpen.transform.parent = _open;
using Branevia.Pepe.Misc;
                _crateToOpen.SetLayerRecursive (_crateLayer);
using Branevia.Pepe.Misc;
                _crateToOpen.transform.localRotation = Quaternion.identity;
using Branevia.Pepe.Misc;
                _crateToOpen.transform.localPosition = Vector3.zero;
using Branevia.Pepe.Misc;
                _crateToOpen.transform.localScale = Vector3.one;
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
                _crateAnim = _crateToOpen.GetComponent<Animator> ();
using Branevia.Pepe.Misc;
                _crateAnim.SetTrigger ("Opened");
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
                return true;
using Branevia.Pepe.Misc;
            }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
            return false;
using Branevia.Pepe.Misc;
        }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        /// <summary>
using Branevia.Pepe.Misc;
        /// Returning false tells the bank card the request was refused because another action is
using Branevia.Pepe.Misc;
        /// running.
using Branevia.Pepe.Misc;
        /// </summary>
using Branevia.Pepe.Misc;
        private bool CallCrateToBank (Transform targetPos) {
using Branevia.Pepe.Misc;
            if (_idleState) {
using Branevia.Pepe.Misc;
                _idleState = false;
using Branevia.Pepe.Misc;
                MoveCrate (targetPos, PrepareToSetDefenders);
using Branevia.Pepe.Misc;
                return true;
using Branevia.Pepe.Misc;
            }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
            return false;
using Branevia.Pepe.Misc;
        }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        private void PrepareToSetDefenders () {
using Branevia.Pepe.Misc;
            _crateModel.SetActive (false);
using Branevia.Pepe.Misc;
            StartCoroutine (SetDefendersScreen ());
using Branevia.Pepe.Misc;
        }
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
        private IEnumerator SetDefendersScreen () {
using Branevia.Pepe.Misc;
            // The delay lets the crate's move and hide finish before switching to the defenders
using Branevia.Pepe.Misc;
            // screen.
using Branevia.Pepe.Misc;
            yield return new WaitForSeconds (_transitionDelay);
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
            UIManager.Instance.DisableLayer (_cratePopupLayer);
using Branevia.Pepe.Misc;
            UIManager.Instance.ChangeState ("SET_DEFENDERS");
using Branevia.Pepe.Misc;
        }
using Branevia.Pepe.Misc;
    }
using Branevia.Pepe.Misc;
}
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
namespace Branevia.Pepe.Business
using Branevia.Pepe.Misc;
{
using Branevia.Pepe.Misc;
    using System;
using Branevia.Pepe.Misc;
    using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Misc;
    using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Misc;
    using UnityEngine;
using Branevia.Pepe.Misc;

using Branevia.Pepe.Misc;
    public class BankCardData
using Branevia.Pepe.Misc;
    {
using Branevia.Pepe.Misc;
        public BankDataInfo BankData { get; set; }
using Branevia.Pepe.Misc;
        public GICrate CrateItem { get; set; }
using Branevia.Pepe.Misc;
        public Func<Transform, bool> CallCrate;
using Branevia.Pepe.Misc;
        public Func<GICrate, bool> OpenCrate;
using Branevia.Pepe.Misc;
    }
using Branevia.Pepe.Misc;
}
