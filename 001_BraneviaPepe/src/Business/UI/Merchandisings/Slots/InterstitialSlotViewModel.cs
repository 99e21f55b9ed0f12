/*
 * Shows one interstitial popup that the LiveOpsEventService has already loaded. On enable it takes
 * the next loaded interstitial and instantiates it by calling OnMerchandisingLoaded directly, with
 * no asset load of its own; when none is ready the popup layer is disabled. On disable the
 * instance is hidden, destroyed and its handle unloaded.
 */
using System.Collections.Generic;

using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents.Merchandisings;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents.Merchandisings.Base;
using Branevia.Pepe.Core.PepePlatform.Services.LiveOps;

using Frictionless;

using UIBase = Branevia.UI.Base;

using UnityEngine;

namespace Branevia.Pepe.Business.UI.Merchandisings.Slots
{
  public class InterstitialSlotViewModel : MerchandisingSlotViewModel
  {
    protected KeyValuePair<IAssetHandle, MerchandisingViewModel> _merchandisingPair;

    private void OnEnable()
    {
      KeyValuePair<Interstitial, IAssetHandle> interstitialAssetPair = Frictionless.ServiceFactory.Instance.Resolve<LiveOpsEventService>().GetNextLoadedInterstitial();
      if ( interstitialAssetPair.Key == null || interstitialAssetPair.Value == null )
      {
        // With nothing to show, the popup layer is closed instead of showing an empty slot.
        UIBase.UIManager.Instance.DisableLayer(UILayerConstants.INTERSTITIAL_POPUP_LAYER);
        return;
      }

      OnMerchandisingLoaded(interstitialAssetPair.Value, interstitialAssetPair.Key);
    }

    protected override void OnMerchandisingLoaded(IAssetHandle assetHandle, Merchandising merchandising)
    {
      GameObject merchandisingGameObject = Instantiate(assetHandle.Asset as GameObject, transform);
      DestroyInstance(_merchandisingPair);
      _merchandisingPair = new KeyValuePair<IAssetHandle, MerchandisingViewModel>(assetHandle, merchandisingGameObject.GetComponent<MerchandisingViewModel>());
      _merchandisingPair.Value.SetData(merchandising);
      // OnShow is called here and the matching OnHide in OnDisable, so the instance's listeners
      // follow this slot's enabled state.
      _merchandisingPair.Value.OnShow();
    }

    public void OnDisable()
    {
      if ( _merchandisingPair.Value != null )
      {
        _merchandisingPair.Value.OnHide();
      }
      DestroyInstance(_merchandisingPair);
    }

    /// <summary>
    /// Left empty, so live ops updates do not replace an interstitial already on screen.
    /// </summary>
    protected override void UpdateData()
    {
    }
  }
}
