/*
 * Base for campaign cards that load their artwork from an item's asset map. Subclasses supply the
 * source item, the lock state and the star progress text. OnShow clears old content, unloads any
 * previous handle and sets the lock status and counter, then requests the model asset and the
 * localized title. When CampaignAssets arrive, OnAssetLoaded fills the textures and materials and
 * marks the card Ready. OnHide clears the content and releases the handle.
 */
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.UI.Textures.BattleModes;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using UnityEngine;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Frictionless;

namespace Branevia.Pepe.Business.UI.GameModes.Campaign
{
  public abstract class BaseCampaignCardViewModel : ViewModel
  {
    public PropertyBinding<string> Title;
    public PropertyBinding<bool> Unlocked;
    public PropertyBinding<Texture2D> CardBackground;
    public PropertyBinding<Texture2D> CardImage;
    public PropertyBinding<Material> CoverMaterial;
    public PropertyBinding<Material> RibbonMaterial;
    public PropertyBinding<bool> Ready;
    public PropertyBinding<ELoadStatus> Status;
    public PropertyBinding<string> Counter;
    public PropertyBinding<string> GameItemName;

    private IAssetHandle _assetHandle;

    public enum ELoadStatus
    {
      LoadingLocked,
      LoadingUnlocked,
      Ready
    }

    protected abstract GIBaseItem GetAssetMappingSource();

    protected abstract bool IsLocked();

    protected abstract string GetFormattedStarProgress();
    
    protected BaseCampaignCardViewModel()
    {

    }

    public override void OnShow()
    {
      base.OnShow();
      // Textures from a previous show are cleared and the old handle is unloaded before a new load
      // is requested.
      ResetCardContent();
      if(_assetHandle != null)
      {
        _assetHandle.Unload();
        _assetHandle = null;
      }

      Unlocked.Value = !IsLocked();
      // Overrides the LoadingLocked state that ResetCardContent just set, once the lock state is
      // known.
      Status.Value = IsLocked() ? ELoadStatus.LoadingLocked : ELoadStatus.LoadingUnlocked;
      Ready.Value = false;
      Counter.Value = GetFormattedStarProgress();
      GIBaseItem source = GetAssetMappingSource();
      // With no source item nothing loads, so the card stays not Ready and Title keeps its
      // previous value.
      if (source != null)
      {
        var localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();
        var assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();
        // The handle is kept so OnShow and OnHide can unload it later.
        _assetHandle = assetFacade.GetAssetFromAssetMapByType(source.Name, source.AssetsMap, OnAssetLoaded, EAssetType.Model);

        var localizableItem = source as ILocalizableItem;
        var localizationKey = LocalizationFacade.GetLocalizationKey(localizableItem, "TITLE", assetFacade, source, EAssetType.TitleKey);
        Title.Value = localizationService.Localize(localizationKey).ToUpper();
        GameItemName.Value = source.Name;
      }
    }

    public override void OnHide()
    {
      ResetCardContent();
      if(_assetHandle != null)
      {
        _assetHandle.Unload();
        _assetHandle = null;
      }
      base.OnHide();
    }

    private void ResetCardContent()
    {
      CardBackground.Value = null;
      CardImage.Value = null;
      CoverMaterial.Value = null;
      RibbonMaterial.Value = null;
      Status.Value = ELoadStatus.LoadingLocked;
    }

    private void OnAssetLoaded(IAssetHandle assetHandle)
    {
      // Clearing first means an asset that is not CampaignAssets leaves the card empty, in
      // LoadingLocked and not Ready, even when it is unlocked.
      ResetCardContent();

      CampaignAssets campaignAssets = assetHandle.Asset as CampaignAssets; 
      if (campaignAssets != null)
      {
        CardBackground.Value = campaignAssets.Background;
        CardImage.Value = campaignAssets.Cover;
        CoverMaterial.Value = campaignAssets.CoverMaterial;
        RibbonMaterial.Value = campaignAssets.StripeColor;
        Ready.Value = true;
        Status.Value = ELoadStatus.Ready;
      } 
    }
  }
}
