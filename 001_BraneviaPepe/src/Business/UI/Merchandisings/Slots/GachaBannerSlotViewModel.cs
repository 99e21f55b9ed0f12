/*
 * Shows one gacha banner model for the current gacha. UpdateData and the GachaFacade change event
 * both go through HandleGachaChanged, which picks the first player banner whose Tags contain the
 * gacha tag and passes it to SetData. SetData loads the banner only when it differs from the
 * current one, and a null item destroys the current instance.
 */
using System.Collections.Generic;

using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents.Merchandisings;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents.Merchandisings.Base;

using Frictionless;

using UnityEngine;

namespace Branevia.Pepe.Business.UI.Merchandisings.Slots
{
  public class GachaBannerSlotViewModel : MerchandisingSlotViewModel
  {
    /// <summary>
    /// The item this slot currently wants; async load results for any other item are unloaded.
    /// </summary>
    protected Merchandising _merchandising;
    protected KeyValuePair<IAssetHandle, MerchandisingViewModel> _merchandisingPair;

    public override void SetData(object data)
    {
      base.SetData(data);

      Merchandising merchandising = data as Merchandising;
      // Selecting the same banner again, or null twice in a row, does nothing, so repeated gacha
      // events do not reload the prefab.
      if ( merchandising == _merchandising )
      {
        return;
      }

      _merchandising = merchandising;
      UpdateMerchandising(_merchandising);
    }

    protected void UpdateMerchandising(Merchandising merchandising)
    {
      if ( merchandising != null )
      {
        LoadMerchandising(merchandising);
      }
      else
      {
        DestroyInstance(_merchandisingPair);
      }
    }

    protected override void OnMerchandisingLoaded(IAssetHandle assetHandle, Merchandising merchandising)
    {
      if ( merchandising != _merchandising )
      {
        assetHandle.Unload();
        return;
      }

      // The new prefab is instantiated before the previous pair is destroyed; on the first load
      // the default pair makes DestroyInstance do nothing.
      GameObject merchandisingGameObject = Instantiate(assetHandle.Asset as GameObject, transform);
      DestroyInstance(_merchandisingPair);
      _merchandisingPair = new KeyValuePair<IAssetHandle, MerchandisingViewModel>(assetHandle, merchandisingGameObject.GetComponent<MerchandisingViewModel>());
      _merchandisingPair.Value.SetData(merchandising);
    }

    public override void OnShow()
    {
      base.OnShow();
      // Subscribed only between OnShow and OnHide, in step with the base class's message listener.
      ServiceFactory.Instance.Resolve<GachaFacade>().OnGachaChanged += HandleGachaChanged;
    }

    public override void OnHide()
    {
      ServiceFactory.Instance.Resolve<GachaFacade>().OnGachaChanged -= HandleGachaChanged;
      base.OnHide();
    }

    protected override void UpdateData()
    {
      HandleGachaChanged(ServiceFactory.Instance.Resolve<GachaFacade>().CurrentGachaTag);
    }

    private void HandleGachaChanged(string gacha)
    {
      // Banners are scanned in the order returned; the first whose Tags contain the tag wins, and
      // when none matches SetData(null) clears the slot.
      List<GachaBanner> merchandising = ServiceFactory.Instance.Resolve<LiveOpsEventFacade>().GetPlayerMerchandisings<GachaBanner>(Gameplay.Inventory.ELiveOpsEventState.Unknown);
      foreach ( var banner in merchandising )
      {
        if ( banner.Tags.Contains(gacha) )
        {
          SetData(banner);
          return;
        }
      }

      SetData(null);
    }
  }
}
