/*
 * Orders reward drops for the gacha info lists. Character pieces come first, then materials, then
 * potions, then every other item type. Drops in the same tier are ordered by item name, ignoring
 * case.
 */
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;

namespace Branevia.Pepe.Business.UI.GachaInfo
{
  public class GachaInfoComparer : IComparer<RewardDrop>
  {
    public int Compare(RewardDrop x, RewardDrop y)
    {
      // A null on either side counts as equal, so nulls keep no fixed place in the sort.
      if (x == null || y == null)
        return 0;
      if (SameTier(x.GetGameItem(), y.GetGameItem()))
      {
        return string.Compare(x.GetGameItem().Name, y.GetGameItem().Name, System.StringComparison.OrdinalIgnoreCase);
      }
      if (x.GetGameItem() is GICharacterPiece)
      {
        return -1;
      }
      if (x.GetGameItem() is GIMaterial)
      {
        return y.GetGameItem() is GICharacterPiece ? 1 : -1;
      }
      if (x.GetGameItem() is GIPotion)
      {
        return y.GetGameItem() is GICharacterPiece || y.GetGameItem() is GIMaterial ? 1 : -1;
      }
      return 1;
    }

    private bool SameTier(GIBaseItem x, GIBaseItem y)
    {
      // Currencies and tokens count as one tier, so they sort together by name. Any other pair is
      // in the same tier only when both have the exact same runtime type.
      if ((x is GICurrency || x is GIToken) 
        && (y is GICurrency || y is GIToken))
      {
        return true;
      }
      return x.GetType() == y.GetType();
    }
  }
}
