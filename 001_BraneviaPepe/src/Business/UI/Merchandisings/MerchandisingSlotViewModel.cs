/*
 * Defines the two halves of merchandising display: an abstract slot that decides which
 * merchandising items to show, loads each one's model prefab from an asset bundle and tears
 * instances down, and the view model on each instantiated prefab that fills in title, description,
 * icon and a countdown. The slot refreshes through UpdateData on enable and whenever a
 * LiveOpsEventsUpdatedMessage arrives between OnShow and OnHide. LoadMerchandising hands the
 * loaded handle and the requested item to the subclass's OnMerchandisingLoaded, which instantiates
 * the prefab, calls SetData on its MerchandisingViewModel and later releases both through
 * DestroyInstance.
 */
using System.Collections.Generic;

using Branevia.Messaging;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents.Merchandisings.Base;
using Branevia.Pepe.Core.PepePlatform.Services.LiveOps;

using UnityEngine;

namespace Branevia.Pepe.Business.UI.Merchandisings
{
  /// <summary>
  /// Base for slots that place merchandising prefabs; subclasses choose items in UpdateData and own
  /// the instances they create in OnMerchandisingLoaded.
  /// </summary>
  public abstract class MerchandisingSlotViewModel : ViewModel
  {
    /// <summary>
    /// Refreshes on every enable, so a slot that is shown again picks up changes made while it was
    /// inactive.
    /// </summary>
    private void OnEnable() => UpdateData();

    public override void OnShow()
    {
      base.OnShow();
      // The listener is removed in OnHide; OnShow and OnHide must stay paired or a hidden slot
      // keeps reacting to updates.
      MessageRouter.AddListener<LiveOpsEventsUpdatedMessage>(OnLiveOpsEventsUpdated);
    }

    public override void OnHide()
    {
      MessageRouter.RemoveListener<LiveOpsEventsUpdatedMessage>(OnLiveOpsEventsUpdated);
      base.OnHide();
    }

    private void OnLiveOpsEventsUpdated(LiveOpsEventsUpdatedMessage obj) => UpdateData();

    protected abstract void UpdateData();

    protected void LoadMerchandising(Merchandising merchandising)
    {
      // Resolves the asset path of the item's model prefab; the icon and deep link are looked up
      // separately by MerchandisingViewModel.
      string merchandisingAsset = Frictionless.ServiceFactory.Instance.Resolve<Pepe.Common.Assets.AssetFacade>().GetMerchandisingAsset(merchandising, EAssetType.Model);
      // The lambda captures the requested item, so the callback can compare it with what the slot
      // wants when the load finishes and unload stale results.
      AssetBundleLoadFacade.AssetLoader.LoadAssetAsync(merchandisingAsset, assetHandle => OnMerchandisingLoaded(assetHandle, merchandising));
    }

    protected abstract void OnMerchandisingLoaded(IAssetHandle assetHandle, Merchandising merchandising);

    /// <summary>
    /// A default pair, with both parts null, does nothing, so callers can pass an empty slot
    /// without checking; the GameObject is destroyed before the handle is unloaded.
    /// </summary>
    protected void DestroyInstance(KeyValuePair<IAssetHandle, MerchandisingViewModel> merchandising)
    {
      IAssetHandle assetHandle = merchandising.Key;
      MerchandisingViewModel merchandisingViewModel = merchandising.Value;

      if ( merchandisingViewModel != null )
      {
        Destroy(merchandisingViewModel.gameObject);
      }

      if ( assetHandle != null )
      {
        assetHandle.Unload();
      }
    }
  }

  /// <summary>
  /// Sits on each instantiated merchandising prefab and binds its text, icon and countdown; the
  /// slot calls SetData right after instantiation.
  /// </summary>
  public class MerchandisingViewModel : ViewModel
  {
    public ViewModel.PropertyBinding<Pepe.Common.MVVM.Bindings.RawImageBindingSetup> Icon;
    public ViewModel.PropertyBinding<string> Title;
    public ViewModel.PropertyBinding<string> Description;
    public ViewModel.PropertyBinding<string> RemainingTime;
    public ViewModel.PropertyBinding<bool> HasLimitedTime;

    [SerializeField] private CityBuilding.OrientationViewModel _orientation;
    [SerializeField] private Animator _animator;
    [SerializeField] private string _animatorHideTrigger;

    protected Merchandising _merchandising;

    public override void SetData(object data)
    {
      base.SetData(data);
      _merchandising = data as Merchandising;

      // Services are resolved once, on the first SetData, and reused by Update; _liveOps is set in
      // the same block, so both stay null only until then.
      if ( _locale == null )
      {
        _locale = Frictionless.ServiceFactory.Instance.Resolve<Pepe.Common.Localization.LocalizationService>();
        _liveOps = Frictionless.ServiceFactory.Instance.Resolve<LiveOpsEventFacade>();
      }

      // With no item, or no player event for it, SetData returns before touching the bindings and
      // leaves what a previous call set; Update stays idle while _eventPlayerItem is null.
      if ( _merchandising == null )
      {
        return;
      }

      _eventPlayerItem = Frictionless.ServiceFactory.Instance.Resolve<LiveOpsEventFacade>().GetPlayerEventFromMerchandising(_merchandising);
      if ( _eventPlayerItem == null )
      {
        return;
      }

      // Resetting the timestamp makes the next Update refresh the countdown at once, provided game
      // time is already past one refresh period.
      _lastRefresh = 0f;
      Pepe.Common.Assets.AssetFacade assetFacade = Frictionless.ServiceFactory.Instance.Resolve<Pepe.Common.Assets.AssetFacade>();
      // Releases the icon of a previous SetData before a new load so repeated calls do not keep
      // old handles; both helpers null the field through ref.
      ClearAssetHandle(ref _iconAssetHandle);
      ClearDownloadableAsset(ref _iconDownloadableHandle);

      Title.Value = Pepe.Common.Localization.LocalizationFacade.GetLocalizationKey(_merchandising, "TITLE", assetFacade, EAssetType.TitleKey);
      Description.Value = Pepe.Common.Localization.LocalizationFacade.GetLocalizationKey(_merchandising, "DESCRIPTION", assetFacade, EAssetType.DescriptionKey);

      // The icon starts Off and moves to Loading only when a source exists; a remote IconUrl takes
      // priority over the bundled icon asset.
      Icon.Value = new Pepe.Common.MVVM.Bindings.RawImageBindingSetup(Pepe.Common.MVVM.Bindings.ERawImageBindingState.Off);
      if ( !string.IsNullOrEmpty(_merchandising.IconUrl) )
      {
        Icon.Value = new Pepe.Common.MVVM.Bindings.RawImageBindingSetup(Pepe.Common.MVVM.Bindings.ERawImageBindingState.Loading);
        _iconDownloadableHandle = Pepe.Common.DownloadableAsset.DownloadableAssetSystem.Instance.LoadAsset(_merchandising.IconUrl, Pepe.Common.DownloadableAsset.DownloadableAssetConversion.ToTexture2D, OnIconDownloaded);
      }
      else
      {
        string iconAsset = assetFacade.GetMerchandisingAsset(_merchandising, EAssetType.Icon);
        if ( !string.IsNullOrEmpty(iconAsset) )
        {
          Icon.Value = new Pepe.Common.MVVM.Bindings.RawImageBindingSetup(Pepe.Common.MVVM.Bindings.ERawImageBindingState.Loading);
          _iconAssetHandle = AssetBundleLoadFacade.AssetLoader.LoadAssetAsync(iconAsset, OnIconLoaded);
        }
      }

      // A negative value means no pending state change and hides the timer; zero or more shows it,
      // e.g. 0 still sets HasLimitedTime true and Update then calls Hide.
      int timeRemaining = Frictionless.ServiceFactory.Instance.Resolve<LiveOpsEventFacade>().GetTimeRemainingToChangeState(_eventPlayerItem);
      HasLimitedTime.Value = timeRemaining >= 0;
      if ( HasLimitedTime.Value )
      {
        RemainingTime.Value = Pepe.Common.Util.TimeFormat.FormatTime(timeRemaining, Frictionless.ServiceFactory.Instance.Resolve<Pepe.Common.Localization.LocalizationService>());
      }
    }

    private void OnIconLoaded(IAssetHandle assetHandle)
    {
      Icon.Value = new Pepe.Common.MVVM.Bindings.RawImageBindingSetup(Pepe.Common.MVVM.Bindings.ERawImageBindingState.On, assetHandle.Asset as Texture2D);
    }

    private void OnIconDownloaded(Pepe.Common.DownloadableAsset.IDownloadableAsset<Texture2D> downloadableasset)
    {
      Icon.Value = new Pepe.Common.MVVM.Bindings.RawImageBindingSetup(Pepe.Common.MVVM.Bindings.ERawImageBindingState.On, downloadableasset.Asset);
    }

    /// <summary>
    /// Plays the hide animation through the configured trigger; an Animator is looked up on the
    /// same GameObject only if none was assigned, and without one nothing happens.
    /// </summary>
    protected void Hide()
    {
      if ( _animator == null )
      {
        _animator = GetComponent<Animator>();
      }

      if ( _animator == null )
      {
        return;
      }

      _animator.SetTrigger(_animatorHideTrigger);
    }

    public void OnClicked()
    {
      // Clicks are ignored while this component is disabled; HandleClick's result is discarded
      // here but lets overrides report whether they acted.
      if ( !enabled )
      {
        return;
      }
      HandleClick();
    }

    protected virtual bool HandleClick()
    {
      // The deep link comes from the merchandising's asset data; an empty value means the click
      // has no target and returns false.
      string deeplink = Frictionless.ServiceFactory.Instance.Resolve<Pepe.Common.Assets.AssetFacade>().GetMerchandisingAsset(_merchandising, EAssetType.DeepLink);

      if ( string.IsNullOrEmpty(deeplink) )
      {
        return false;
      }

      Manager.DeepLink.DeepLinkManager.Instance.OpenInternalLink(deeplink, false);
      return true;
    }

    private void Update()
    {
      // Throttles the countdown to once per _refreshPeriod and skips items without a player event.
      if ( Time.time < _lastRefresh + _refreshPeriod || _eventPlayerItem == null )
      {
        return;
      }
      _lastRefresh = Time.time;

      int timeRemaining = _liveOps.GetTimeRemainingToChangeState(_eventPlayerItem);
      // Negative time means no limit, so the text is left unchanged; a positive value is
      // re-formatted, and zero starts the hide animation on each refresh while it stays zero.
      if ( timeRemaining < 0 )
      {
        return;
      }

      if ( timeRemaining > 0 )
      {
        RemainingTime.Value = Pepe.Common.Util.TimeFormat.FormatTime(timeRemaining, _locale);
      }
      else
      {
        Hide();
      }
    }

    public void Refresh()
    {
      // Lazily finds an orientation component on the same GameObject; HomeIconSlotsViewModel calls
      // Refresh after moving an instance into a new anchor.
      if ( _orientation == null )
      {
        _orientation = GetComponent<CityBuilding.OrientationViewModel>();
      }

      if ( _orientation != null )
      {
        _orientation.Refresh();
      }
    }

    /// <summary>
    /// The ref parameter lets the helper null the caller's field after unloading, so a second call
    /// does nothing.
    /// </summary>
    private static void ClearAssetHandle(ref IAssetHandle assetHandle)
    {
      if ( assetHandle == null )
      {
        return;
      }

      assetHandle.Unload();
      assetHandle = null;
    }

    private static void ClearDownloadableAsset<T>(ref Pepe.Common.DownloadableAsset.IDownloadableAsset<T> downloadableAsset)
    {
      if ( downloadableAsset == null )
      {
        return;
      }

      downloadableAsset.Unload();
      downloadableAsset = null;
    }

    /// <summary>
    /// Seconds between countdown refreshes in Update.
    /// </summary>
    private const float _refreshPeriod = 1f;
    private float _lastRefresh;

    private Pepe.Common.Localization.LocalizationService _locale;
    private LiveOpsEventFacade _liveOps;
    private Gameplay.Inventory.LiveOps.PlayerItemLiveOpsEvent _eventPlayerItem;

    private IAssetHandle _iconAssetHandle;
    private Pepe.Common.DownloadableAsset.IDownloadableAsset<Texture2D> _iconDownloadableHandle;
  }
}
