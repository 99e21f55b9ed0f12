/*
 * Runs a crate popup: it shows the crate model, opens it into animated reward cards, or sends it
 * to a bank that then leads to defender selection. Initialized resolves services and builds two
 * reward-card pools once, sized to the reward grid. A reward-drop message fills _activePrizes, and
 * Update reveals one card per _dropInterval after an animator callback has set _crateReadyToPop.
 * Crate moves store a pending action in _onComplete, and OnCrateMoveCompleted runs it once. OnShow
 * and OnHide subscribe and unsubscribe the message listeners as a pair, and OnHide also destroys
 * the models and returns the cards to their pools.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Misc;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.GenericInfoButton;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.UI.Gacha.Rewards;
using Branevia.UI.Base;
using Frictionless;
using UnityEngine;
using Branevia.Pepe.Core.PepePlatform.Services.Account;
using Branevia.Pepe.Core.PepePlatform.Services;
using Branevia.Pepe.Common;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Common.Util.UI;
using Branevia.DataStructures;
using Branevia.Util;
using Branevia.Pepe.Battle.Common;

namespace Branevia.Pepe.Business.UI.Bank
{
  /// <summary>
  /// Subclasses supply the crate-specific setup, bank list, header and close behaviour through the
  /// abstract members below.
  /// </summary>
  public abstract class CratePopupBaseViewModel : ViewModel
  {
    [Header("Rewards")]
    [SerializeField] private float _dropInterval = 0.5f;

    [Header("Crate Position References")]
    [SerializeField] protected Transform _holder = null;
    [SerializeField] protected Transform _start = null;
    [SerializeField] protected Transform _header = null;
    [SerializeField] protected Transform _open = null;

    [SerializeField] protected GameObject _itemPrefab = default;
    [SerializeField] protected GameObject _rareItemPrefab = default;
    [SerializeField] protected RectTransform[] _rewardGrid;

    public PropertyBinding<bool> CrateInteractable = new PropertyBinding<bool>(true);

    public PropertyBinding<string> TextTopTitle = new PropertyBinding<string>();
    public PropertyBinding<int> TextGems = new PropertyBinding<int>();
    public PropertyBinding<string> TextTopTimer = new PropertyBinding<string>();
    public PropertyBinding<IEnumerable<BankCardData>> BanksList = new PropertyBinding<IEnumerable<BankCardData>>();
    public PropertyBinding<bool> ShowLoadingFeedback = new PropertyBinding<bool>();
    public PropertyBinding<bool> IsLoadingBanks = new PropertyBinding<bool>();

    protected CrateDataInfo _currentCrate;
    protected BankFacade _bankFacade;
    protected LocalizationService _locale;
    protected AssetFacade _assetFacade;
    protected GameItemFacade _gameItem;
    protected List<CrateRewardItemViewModel> _activePrizes;
    protected ObjectPool<CrateRewardItemViewModel> _prizePool;
    protected ObjectPool<CrateRewardItemViewModel> _rarePrizePool;
    protected Animator _crateAnim;
    protected Animator _prefabAnim;
    protected GameObject _crateModel;
    protected GameObject _crateToOpen;
    protected bool _initialized;
    protected Action _onComplete;

    protected int _maxCrateRewards;
    protected int _maxRareCrateRewards;

    protected int _crateLayer;

    protected abstract void GenerateBanksList();
    protected abstract void UICrateAssignedHandler(UICrateAssignedMessage message);
    protected abstract void Initialize();
    protected abstract void SetFields(bool justReceived = false);
    public abstract void GoToHeader();
    public abstract void Close();

    protected const string _wonCrateEffectParamName = "Won_Crate_Effect";
    private const string _uiLayerName = "UI";
    /// <summary>
    /// Trigger and state names used on the popup and crate animators.
    /// </summary>
    private const string _pop = "Pop";
    private const string _collect = "collect";
    private const string _openCrate = "open_crate";
    private const string _end = "End";
    private const string _Opened = "Opened";
    protected int _wonCrateEffectAnimKey;

    public override void OnShow()
    {
      base.OnShow();
      MessageRouter.AddListener<RewardDropMessage>(OnRewardDropMessage);
      MessageRouter.AddListener<UICrateAssignedMessage>(UICrateAssignedHandler);
    }
    public override void OnHide()
    {
      base.OnHide();
      // Destroys both crate models and returns the reward cards before clearing the references, so
      // the next show starts with no crate and no pending drop.
      Destroy(_crateModel);
      Destroy(_crateToOpen);
      SetPrizesInactive();
      _crateReadyToPop = false;
      _crateModel = null;
      _crateToOpen = null;
      BanksList.Value = null;

      MessageRouter.RemoveListener<RewardDropMessage>(OnRewardDropMessage);
      MessageRouter.RemoveListener<UICrateAssignedMessage>(UICrateAssignedHandler);
    }

    /// <summary>
    /// Returns false on the first call, after it has done the one-time setup, and true on every
    /// later call; in effect it reports whether setup had already happened.
    /// </summary>
    protected bool Initialized()
    {
      if (!_initialized)
      {
        _initialized = true;
        _bankFacade = ServiceFactory.Instance.Resolve<BankFacade>();
        _locale = ServiceFactory.Instance.Resolve<LocalizationService>();
        _gameItem = ServiceFactory.Instance.Resolve<GameItemFacade>();
        _assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();
        _wonCrateEffectAnimKey = Animator.StringToHash(_wonCrateEffectParamName);
        _crateLayer = LayerMask.NameToLayer(_uiLayerName);
        _prefabAnim = GetComponent<Animator>();

        // Both pools are sized to the number of grid cells, because each shown reward occupies one
        // cell.
        _maxCrateRewards = _rewardGrid.Length;
        _maxRareCrateRewards = _maxCrateRewards;

        CreatePools();
        return false;
      }
      return true;
    }

    protected bool _idleState;
    protected int _currentIndex;

    protected int _dropRewardCount;
    protected bool _crateReadyToPop;
    protected bool _runPrizeAnim;

    private float _currentTime;
    private RewardInjection _rewardInjection;

    protected virtual void Update()
    {
      // Cards drop only after OpenCrateHandler has set _runPrizeAnim and the animator has
      // signalled _crateReadyToPop through AnimatorReadyToPop.
      if (_runPrizeAnim && _crateReadyToPop)
      {
        _currentTime += Time.deltaTime;
        // With a 0.5 s interval and 3 rewards, the cards appear after about 0.5, 1.0 and 1.5 s,
        // and the collect trigger fires on the next tick, at about 2.0 s.
        if (_currentTime > _dropInterval)
        {
          _currentTime = 0;

          if (_currentIndex < _dropRewardCount)
          {
            _activePrizes[_currentIndex].gameObject.SetActive(true);
            _activePrizes[_currentIndex].OnShow();
            _currentIndex++;
            if (_crateAnim != null)
            {
              _crateAnim.SetTrigger(_pop);
            }
          }
          else
          {
            // All cards are shown, so the popup plays collect and both flags are cleared to stop
            // the drop loop.
            _prefabAnim.SetTrigger(_collect);
            _runPrizeAnim = false;
            _crateReadyToPop = false;
          }
        }
      }
    }

    /// <summary>
    /// Shows NO_DEFENDERS when a free bank exists but too few unassigned characters remain to
    /// defend it.
    /// </summary>
    protected void OnCrateOnHeader()
    {
      InventoryFacade inventory = ServiceFactory.Instance.Resolve<InventoryFacade>();
      List<PlayerItem> characters = inventory.GetItemsByType(Gameplay.Inventory.Enumerations.EPlayerItemType.Character);

      int maxBanks = 0;
      List<PlayerItem> buildings = inventory.GetItemsByType(Gameplay.Inventory.Enumerations.EPlayerItemType.Building);
      for (int i = 0; i < buildings.Count; i++)
      {
        if (buildings[i] is Gameplay.Inventory.PlayerItemBuildingBank)
        {
          maxBanks++;
        }
      }
      int assignedCrates = 0;
      int usedSlots = 0;
      List<PlayerItem> crates = inventory.GetItemsByType(Gameplay.Inventory.Enumerations.EPlayerItemType.Crate);
      for (int i = 0; i < crates.Count; i++)
      {
        Gameplay.Inventory.PlayerItemCrate crate = crates[i] as Gameplay.Inventory.PlayerItemCrate;
        if (crate != null && crate.State == Gameplay.Inventory.ECrateState.Assigned)
        {
          assignedCrates++;
          // Each assigned crate ties up the defenders of whichever side the current account is on,
          // owner or contestant.
          usedSlots += crate.OwnerId == AccountSystem.Instance.Owner ? crate.OwnerInfo.Defenders.Count : crate.ContestantInfo.Defenders.Count;
        }
      }
      // For example, 2 banks, one assigned crate holding 3 defenders and 5 characters leave 2 free
      // characters; with a team minimum of 3 the NO_DEFENDERS state is shown.
      int availableSlots = characters.Count - usedSlots;

      bool hasMoreBanks = maxBanks > assignedCrates;
      bool hasEnoughCharacters = availableSlots >= ServiceFactory.Instance.Resolve<MatchMakingFacade>().BattleConfig.MinCharactersPerTeam;

      if (hasMoreBanks && !hasEnoughCharacters && UIManagerUtils.IsAtOneOfTheseStates("CRATES_POPUP", "BANK_MANAGER_POPUP"))
      {
        UIManager.Instance.ChangeState("NO_DEFENDERS");
      }
    }
    protected void CreatePools()
    {
      _activePrizes = new List<CrateRewardItemViewModel>();
      // Each pool takes a factory, a fetch callback, a recycle callback and a size; fetch and
      // recycle both leave the card inactive until Update shows it.
      _prizePool = new ObjectPool<CrateRewardItemViewModel>(() => { return CreatePoolItem(_itemPrefab); }, FetchPoolItem, RecyclePoolItem, _maxCrateRewards);
      _rarePrizePool = new ObjectPool<CrateRewardItemViewModel>(() => { return CreatePoolItem(_rareItemPrefab); }, FetchPoolItem, RecyclePoolItem, _maxRareCrateRewards);
    }

    private CrateRewardItemViewModel CreatePoolItem(GameObject prefab)
    {
      GameObject go = Instantiate(prefab);
      // Instantiated names keep the prefab name, which SetPrizesInactive matches to find the right
      // pool.
      go.gameObject.name += "_pooled";
      var item = go.GetComponent<CrateRewardItemViewModel>();
      // worldPositionStays is false, so the card keeps its prefab-local transform under the popup.
      go.transform.SetParent(transform, false);
      go.SetActive(false);
      return item;
    }

    private void FetchPoolItem(CrateRewardItemViewModel item)
    {
      item.gameObject.SetActive(false);
    }

    private void RecyclePoolItem(CrateRewardItemViewModel item)
    {
      item.gameObject.SetActive(false);
    }

    protected void MoveCrate(Transform target, Action onComplete = null)
    {
      var moveCrate = _crateModel.GetComponent<MoveCrate>();
      if (moveCrate != null)
      {
        // The action waits in _onComplete until OnCrateMoveCompleted runs it; without a MoveCrate
        // component it runs at once.
        _onComplete = onComplete;
        moveCrate.MoveToTransform(target);
      }
      else
      {
        if (onComplete != null)
        {
          onComplete();
        }
      }
    }

    protected void SetPrizesInactive()
    {
      for (int i = 0; i < _activePrizes.Count; i++)
      {
        var activePrize = _activePrizes[i];
        // The rare prefab name is checked first; a card matching neither name is not recycled, but
        // it is still dropped from the list.
        if (activePrize.name.Contains(_rareItemPrefab.name))
        {
          _rarePrizePool.RecycleInstance(activePrize);
        }
        else
        {
          if (activePrize.name.Contains(_itemPrefab.name))
          {
            _prizePool.RecycleInstance(activePrize);
          }
        }
      }
      _activePrizes.Clear();
    }

    protected virtual bool OpenCrateFromBank(GICrate crate)
    {
      // Acts only from the idle state and then clears it, so a second request during the opening
      // is refused with false.
      if (_idleState)
      {
        _idleState = false;
        _prefabAnim.SetTrigger(_openCrate);
        if (_crateModel)
        {
          _crateModel.SetActive(false);
        }

        // The model loads asynchronously; the opened crate is placed at _open with a reset local
        // transform and the UI layer, and its animator becomes _crateAnim.
        _assetFacade.GetAssetFromAssetMapByType(crate.Name, crate.AssetsMap, (obj) =>
        {
          _crateToOpen = InstantiateCrate(obj.Asset);
          _crateToOpen.transform.parent = _open;
          GameObjectUtils.SetLayerRecursive(_crateToOpen, _crateLayer);
          _crateToOpen.transform.localRotation = Quaternion.identity;
          _crateToOpen.transform.localPosition = Vector3.zero;
          _crateToOpen.transform.localScale = Vector3.one;
          _crateAnim = _crateToOpen.GetComponent<Animator>();
          _crateAnim.SetTrigger(_Opened);
        }, EAssetType.Model);
        return true;
      }
      return false;
    }

    private void OnRewardDropMessage(RewardDropMessage msg)
    {
      // RewardInjection is resolved on first use and then reused.
      if (_rewardInjection == null)
      {
        _rewardInjection = ServiceFactory.Instance.Resolve<RewardInjection>();
      }
      OpenCrateHandler(_rewardInjection.GetUpdatedRewards(msg.RewardId, msg.Drops));
    }

    protected void OpenCrateHandler(List<GIItemDropEntity> rewards)
    {
      _currentIndex = 0;
      _dropRewardCount = 0;
      if (rewards != null)
      {
        // Rewards beyond the grid size are dropped; for example, 8 rewards with 6 grid cells show
        // only the first 6.
        _dropRewardCount = Math.Min(rewards.Count, _maxCrateRewards);
        for (int i = 0; i < _dropRewardCount; i++)
        {
          GIItemDropEntity reward = rewards[i];
          GIBaseItem giItem = _gameItem.GetGameItemById(reward.ItemId);
          // A character-piece reward is shown as its character, with the same amount and special
          // flag.
          GIItemDropEntity itemDrop = giItem.Type == GameItemType.CharacterPiece
            ? new GIItemDropEntity(((GICharacterPiece)giItem).CharacterId, reward.Amount, reward.IsSpecialDrop)
            : reward;
          // Special drops use the rare card pool; the index i also picks the card's grid cell.
          SetupItemDrop(itemDrop.IsSpecialDrop ? _rarePrizePool.FetchInstance() : _prizePool.FetchInstance(), itemDrop, i);
        }
      }
      _runPrizeAnim = true;
    }

    private void SetupItemDrop(CrateRewardItemViewModel item, GIItemDropEntity itemDrop, int index)
    {
      item.GetComponentInChildren<UIRewardCard>().gridPoint = _rewardGrid[index];
      item.SetReward(itemDrop);
      _activePrizes.Add(item);
    }

    protected virtual bool CallCrateToBank(Transform targetPos)
    {
      if (_idleState)
      {
        _idleState = false;
        // Defender selection runs once the crate's End animation reports completion, or on the
        // next frame when there is no crate animator.
        _onComplete = PrepareToSetDefenders;
        if (_crateAnim != null)
        {
          _crateAnim.SetTrigger(_end);
        }
        else
        {
          EventProxy.InvokeNextFrame(OnCrateMoveCompleted);
        }

        return true;
      }
      return false;
    }

    private void PrepareToSetDefenders()
    {
      _crateModel.SetActive(false);
      // UI layer 1 is disabled before switching to SET_DEFENDERS with the current crate.
      UIManager.Instance.DisableLayer(1);
      UIManager.Instance.ChangeState("SET_DEFENDERS", false, _currentCrate);
    }

    protected void SetCrateModelPosition()
    {
      if (_holder != null)
      {
        _crateModel.transform.parent = _holder;
      }
      GameObjectUtils.SetLayerRecursive(_crateModel, _crateLayer);
      _crateModel.transform.localRotation = Quaternion.identity;
      _crateModel.transform.localPosition = Vector3.zero;
      _crateModel.transform.localScale = Vector3.one;
      _crateAnim = _crateModel.GetComponent<Animator>();
    }

    public void GoToCenter()
    {
      if (_crateModel == null)
      {
        return;
      }

      if (_prefabAnim != null)
      {
        _prefabAnim.SetTrigger(_openCrate);
      }
      MoveCrate(_open);
    }

    /// <summary>
    /// Matches the Animator callback signature, so an animation state can report that the crate has
    /// finished moving.
    /// </summary>
    public void OnCrateMoveCompleted(Animator parent, AnimatorStateInfo stateInfo, int layer) => OnCrateMoveCompleted();

    protected void OnCrateMoveCompleted()
    {
      if (_onComplete != null)
      {
        // The field is cleared before the call, so the action runs only once and any new action it
        // stores is kept.
        Action onComplete = _onComplete;
        _onComplete = null;
        onComplete();
      }
    }

    public void OnEnterOpenCrate(Animator parent, AnimatorStateInfo stateInfo, int layer)
    {
      if (_crateAnim != null)
      {
        _crateAnim.SetTrigger(_Opened);
      }
    }

    public void AnimatorReadyToPop(Animator parent, AnimatorStateInfo stateInfo, int layer)
    {
      // Lets Update start dropping reward cards.
      _crateReadyToPop = true;
    }

    public void OnInfoButtonClick()
    {
      InfoButtonFacade infoButton = ServiceFactory.Instance.Resolve<InfoButtonFacade>();
      infoButton.ShowInfoPopup(TryOpenInstantCrate, _currentCrate);
    }

    public bool TryOpenInstantCrate()
    {
      // Passed to the info popup as its action; it fails when there is no crate or the instant
      // open is refused.
      if (_currentCrate == null || !_currentCrate.OpenCrate(true))
      {
        return false;
      }
      _idleState = false;
      // The crate already on screen becomes the one being opened and is moved to the center.
      _crateToOpen = _crateModel;
      GoToCenter();
      return true;
    }

    protected void BlockInteractionNextFrame()
    {
      EventProxy.InvokeNextFrame(() =>
      {
        CrateInteractable.Value = false;
      });
    }

    protected IEnumerator ActivateJustGotCrateEffect(bool value)
    {
      // Waits while the crate animator is uninitialized or inactive, because parameters set before
      // then may not take effect; _crateAnim must already be assigned.
      while (!_crateAnim.isInitialized || !_crateAnim.gameObject.activeSelf)
      {
        yield return null;
      }

      _crateAnim.SetBool(_wonCrateEffectAnimKey, value);
    }

    protected void GenerateBanksList(GICrate crate)
    {

      // Banks requiring a higher level than the player's maximum level are left out.
      int playerLevel = ServiceFactory.Instance.Resolve<InventoryFacade>().PlayerExperience.MaxLevel;
      List<BankCardData> cardList = new List<BankCardData>();

      using (var bankList = PooledList<BankDataInfo>.Get())
      {
        bankList.AddRange(_bankFacade.GetAllBanks());

        // Iterates backwards so that RemoveAt does not shift entries that are still to be checked.
        for (int i = bankList.Count - 1; i >= 0; i--)
        {
          if (bankList[i].RequiredPlayerLevel > playerLevel)
          {
            bankList.RemoveAt(i);
          }
        }

        bankList.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.Ordinal));
        // This sort runs last, so the list ends in ascending order of required level.
        bankList.Sort((a, b) => a.RequiredPlayerLevel.CompareTo(b.RequiredPlayerLevel));

        for (int i = 0; i < bankList.Count; i++)
        {
          // Each card carries this popup's call and open handlers, so a bank card can send the
          // crate to its bank or open it there.
          cardList.Add(new BankCardData
          {
            BankData = bankList[i],
            CrateItem = crate,
            CallCrate = CallCrateToBank,
            OpenCrate = OpenCrateFromBank
          });
        }
      }
      BanksList.Value = cardList;
    }

    protected GameObject InstantiateCrate(UnityEngine.Object asset)
    {
      // Hides the loading indicator once a crate asset has arrived.
      ShowLoadingFeedback.Value = false;
      return ServiceFactory.Instance.Resolve<AssetFacade>().SafeInstantiateCrate(asset);
    }

  }
}
