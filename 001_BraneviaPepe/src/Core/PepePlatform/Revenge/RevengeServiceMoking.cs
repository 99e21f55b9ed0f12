/*
 * Offline IRevengeService: Initialize sets an empty RevengeList and marks the service ready, and
 * GetRevengeList does nothing, so the list stays empty.
 */
namespace Branevia.Pepe.Core.PepePlatform.Revenge
{
  using System.Collections.Generic;
  using Branevia.Pepe.Business.Gameplay.Inventory;

  public class RevengeServiceMoking : IRevengeService
  {
    public RevengeServiceMoking(ClientServices pParent)
      : base(pParent)
    {
    }

    public override void Initialize()
    {
      RevengeList = new List<PlayerItemRevenge>();
      Initialized = true;
    }

    public override void GetRevengeList()
    {
    }
  }
}
