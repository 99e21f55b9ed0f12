/*
 * Message payload raised by RevengeServiceOnline, holding one change per bank, each with the
 * revenge item and its previous state.
 */
namespace Branevia.Pepe.Core.PepePlatform.Revenge
{
  using System.Collections.Generic;
  using Branevia.Pepe.Business.Gameplay.Inventory;

  public class RevengeStateChanged
  {

    public List<ChangedItem> ChangedItemList = new List<ChangedItem>();
    public class ChangedItem
    {
      public EPlayerRevengeState PreviousState;
      public PlayerItemRevenge RevengeItem;
    }
  }
}
