/*
 * Keeps RevengeList in step with the inventory and reports revenge state changes. Initialize loads
 * revenge items, records their states without reporting, and schedules GetRevengeList with an
 * interval of 60. GetRevengeList refreshes revenge, crate and bank item ids, with UpdateRevenges
 * as the callback. UpdateRevenges replaces the list, compares states with the record, and raises
 * RevengeStateChanged with at most one change per bank.
 */
namespace Branevia.Pepe.Core.PepePlatform.Revenge
{
  using System.Collections.Generic;
  using System.Linq;
  using Branevia.Messaging;
  using Branevia.Pepe.Business.Gameplay.Common;
  using Branevia.Pepe.Business.Gameplay.Inventory;
  using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
  using Branevia.Pepe.Core.PepePlatform.Facade;
  using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
  using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
  using Frictionless;

  public class RevengeServiceOnline : IRevengeService
  {
    /// <summary>
    /// Last seen state per PlayerItemId; entries are added or updated here but never removed.
    /// </summary>
    private readonly Dictionary<string, EPlayerRevengeState> _revengeStateHolder = new Dictionary<string, EPlayerRevengeState>();
    private readonly List<GIModel> _cachedModelList = new List<GIModel>();

    /// <summary>
    /// Set while a refresh is in flight and cleared only in UpdateRevenges, so scheduled calls that
    /// overlap it return early.
    /// </summary>
    private bool _updateListRequested = false;

    private IPlayerInventory _inventoryService;
    private IGameItemService _gameItemService;

    public RevengeServiceOnline(ClientServices pParent)
      : base(pParent)
    {
    }

    public override void Initialize()
    {
      _inventoryService = _parent.Get<IPlayerInventory>();
      _gameItemService = _parent.Get<BaseGameItemService>();
      RevengeList = _inventoryService.GetItemsByType(EPlayerItemType.Revenge).OfType<PlayerItemRevenge>().ToList();
      // The returned changes are discarded, so items present at start are recorded silently and
      // only later differences get reported.
      UpdateCachedItems();

      ServiceFactory.Instance.Resolve<ActionScheduler>()
        .ScheduleAction("revenge_service", "revenge_service", 60, GetRevengeList, true, true);

      Initialized = true;
    }

    public override void GetRevengeList()
    {
      if (_updateListRequested)
      {
        return;
      }

      // Refreshes are skipped unless matchmaking is Idle; the next scheduled call tries again.
      if (ServiceFactory.Instance.Resolve<MatchMakingFacade>().Status != Model.EMatchmakingStatus.Idle)
      {
        return;
      }

      _updateListRequested = true;

      _gameItemService.GetGameItemsByType(_cachedModelList, Services.GameItem.GameItemType.Revenge);
      _gameItemService.GetGameItemsByType(_cachedModelList, Services.GameItem.GameItemType.Crate);
      var cachedIds = _cachedModelList.Select((model) => model.Id).ToList();
      // Adds bank buildings whose crate slots all hold non-tutorial items; All is true for an
      // empty slot list, so banks without slots are included as well.
      cachedIds.AddRange(_inventoryService.GetItemsByType(EPlayerItemType.Building).OfType<PlayerItemBuildingBank>().
        Where((e) =>
          e.PlayerCrateSlots.All(
            (i) => !_inventoryService.GetItemByPlayerItemId(i).IsTutorialItem))
        .Select((e) => e.ItemId));

      // The refreshed list also carries the bank items that UpdateRevenges uses to group changes.
      _inventoryService.RefreshInventoryByItemId(
        cachedIds,
        UpdateRevenges);

    }

    private List<RevengeStateChanged.ChangedItem> UpdateCachedItems()
    {
      var changedItems = new List<RevengeStateChanged.ChangedItem>();
      foreach (var revengeState in RevengeList)
      {
        if (_revengeStateHolder.ContainsKey(revengeState.PlayerItemId))
        {
          if (_revengeStateHolder[revengeState.PlayerItemId] != revengeState.State)
          {
            changedItems.Add(new RevengeStateChanged.ChangedItem() { RevengeItem = revengeState, PreviousState = _revengeStateHolder[revengeState.PlayerItemId] });
            _revengeStateHolder[revengeState.PlayerItemId] = revengeState.State;
          }
        }
        else
        {
          _revengeStateHolder.Add(revengeState.PlayerItemId, revengeState.State);
          // A first-seen item counts as changed, with PreviousState equal to its current state.
          changedItems.Add(new RevengeStateChanged.ChangedItem() { RevengeItem = revengeState, PreviousState = revengeState.State });
        }
      }

      return changedItems;
    }

    private void UpdateRevenges(List<PlayerItem> list)
    {
      _updateListRequested = false;
      RevengeList = list.OfType<PlayerItemRevenge>().ToList();
      var changedItemList = UpdateCachedItems();
      if (changedItemList.Any())
      {
        var revengeStateChanged = new RevengeStateChanged();
        // A change whose PlayerBankId matches no bank in the refreshed list is dropped.
        foreach (var bankItem in list.OfType<PlayerItemBuildingBank>())
        {
          // Descending order uses the enum values, e.g. changes to Spent (1) and Active (5) on one
          // bank report only Active.
          var itemList = changedItemList.Where(
            (i) =>
              i.RevengeItem.PlayerBankId == bankItem.PlayerItemId).OrderByDescending(
            (i) =>
              i.RevengeItem.State).ToList();
          if (!itemList.Any())
          {
            continue;
          }

          var changedItem = itemList.First();
          revengeStateChanged.ChangedItemList.Add(changedItem);
        }

        // The message is raised only when at least one change maps to a bank.
        if (revengeStateChanged.ChangedItemList.Any())
        {
          MessageRouter.RaiseMessage(revengeStateChanged);
        }
      }
    }
  }
}
