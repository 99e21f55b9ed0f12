/*
 * Keeps up to four home icon prefabs placed in the HomeIconSlots anchors. UpdateData takes the
 * first four player home icons, and UpdateMerchandisings reconciles them with two collections:
 * items whose load is pending and items already instantiated with their asset handle. New items
 * start loading, dropped ones are destroyed or taken off the pending set, and each finished load
 * instantiates its prefab and reflows the loaded instances into the anchors in list order.
 */
using System;
using System.Collections.Generic;

using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents.Merchandisings;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents.Merchandisings.Base;

using Frictionless;

using UnityEngine;

namespace Branevia.Pepe.Business.UI.Merchandisings.Slots
{
  public class HomeIconSlotsViewModel : MerchandisingSlotViewModel
  {
    /// <summary>
    /// Anchor transforms indexed by display position; it needs at least as many entries as icons
    /// that can be placed, up to _maxHomeIcons.
    /// </summary>
    public List<Transform> HomeIconSlots;

    private readonly List<HomeIcon> _homeIcons = new List<HomeIcon>();
    /// <summary>
    /// Items with a load in flight; membership decides whether a finished load is still wanted.
    /// </summary>
    private readonly HashSet<HomeIcon> _homeIconsLoading = new HashSet<HomeIcon>();
    /// <summary>
    /// Instantiated items with the handle and view model that DestroyInstance releases.
    /// </summary>
    private readonly Dictionary<HomeIcon, KeyValuePair<IAssetHandle, MerchandisingViewModel>> _loadedHomeIcons = new Dictionary<HomeIcon, KeyValuePair<IAssetHandle, MerchandisingViewModel>>();

    private const int _maxHomeIcons = 4;

    protected override void UpdateData()
    {
      _homeIcons.Clear();

      var liveOps = ServiceFactory.Instance.Resolve<LiveOpsEventFacade>();
      var homeIcons = liveOps.GetPlayerMerchandisings<HomeIcon>(Gameplay.Inventory.ELiveOpsEventState.Unknown);

      // Icons beyond the limit are ignored; e.g. six returned icons keep only the first four,
      // while two keep both.
      int iconCount = Math.Min(homeIcons.Count, _maxHomeIcons);

      for ( int i = 0; i < iconCount; ++i )
      {
        _homeIcons.Add(homeIcons[i]);
      }

      UpdateMerchandisings();
    }

    private void UpdateMerchandisings()
    {
      foreach ( HomeIcon merchandising in _homeIcons )
      {
        bool merchandisingLoaded = _loadedHomeIcons.ContainsKey(merchandising);
        bool merchandisingLoading = _homeIconsLoading.Contains(merchandising);

        // Pending or already loaded items are skipped, so an item is never requested twice and
        // never reaches Dictionary.Add in OnMerchandisingLoaded a second time.
        if ( merchandisingLoading )
        {
          continue;
        }

        if ( merchandisingLoaded )
        {
          continue;
        }

        _homeIconsLoading.Add(merchandising);
        LoadMerchandising(merchandising);
      }

      // Keys to drop are gathered first because removing from a Dictionary or HashSet while
      // enumerating it throws.
      HashSet<HomeIcon> merchandisingForRemoval = new HashSet<HomeIcon>();

      foreach ( KeyValuePair<HomeIcon, KeyValuePair<IAssetHandle, MerchandisingViewModel>> kvp in _loadedHomeIcons )
      {
        HomeIcon merchandising = kvp.Key;

        if ( !_homeIcons.Contains(merchandising) )
        {
          DestroyInstance(kvp.Value);
          merchandisingForRemoval.Add(merchandising);
        }
      }

      foreach ( var merchandising in merchandisingForRemoval )
      {
        _loadedHomeIcons.Remove(merchandising);
      }

      merchandisingForRemoval.Clear();

      // Dropping a pending item does not stop its load; OnMerchandisingLoaded later finds it
      // missing from the set and unloads the handle.
      foreach ( HomeIcon merchandising in _homeIconsLoading )
      {
        if ( !_homeIcons.Contains(merchandising) )
        {
          merchandisingForRemoval.Add(merchandising);
        }
      }

      foreach ( var merchandising in merchandisingForRemoval )
      {
        _homeIconsLoading.Remove(merchandising);
      }

      UpdateLoadedIconPositions();
    }

    private void UpdateLoadedIconPositions()
    {
      int index = 0;

      // Anchors are filled in list order, skipping items still loading; e.g. with A, B, C and B
      // pending, A goes to anchor 0 and C to anchor 1, and when B arrives C moves to anchor 2.
      foreach ( HomeIcon merchandising in _homeIcons )
      {
        _loadedHomeIcons.TryGetValue(merchandising, out KeyValuePair<IAssetHandle, MerchandisingViewModel> pair);
        if ( pair.Value != null )
        {
          UpdateInstancePosition(merchandising, pair.Value, index++);
          if ( index >= _maxHomeIcons )
          {
            break;
          }
        }
      }
    }

    protected override void OnMerchandisingLoaded(IAssetHandle assetHandle, Merchandising merchandising)
    {
      if ( assetHandle == null || assetHandle.Asset == null )
      {
        Debug.LogError($"[{nameof(HomeIconSlotsViewModel)}::{nameof(OnMerchandisingLoaded)}] AssetHandle or AssetHandle.Asset is null!");
        return;
      }

      HomeIcon homeIcon = merchandising as HomeIcon;

      if ( homeIcon == null )
      {
        Debug.LogError($"[{nameof(HomeIconSlotsViewModel)}::{nameof(OnMerchandisingLoaded)}] Merchandising is null!");
        return;
      }

      // A load that finishes after its item left the list is released instead of shown.
      if ( !_homeIconsLoading.Contains(homeIcon) )
      {
        assetHandle.Unload();
        return;
      }

      _homeIconsLoading.Remove(homeIcon);
      // The item is already off the pending set, so a load finishing while the slot is inactive is
      // discarded and the next UpdateData requests it again.
      if ( !isActiveAndEnabled )
      {
        assetHandle.Unload();
        return;
      }

      GameObject merchandisingGameObject = Instantiate(assetHandle.Asset as GameObject, transform);
      MerchandisingViewModel merchandisingInstance = merchandisingGameObject.GetComponent<MerchandisingViewModel>();
      merchandisingInstance.SetData(homeIcon);
      _loadedHomeIcons.Add(homeIcon, new KeyValuePair<IAssetHandle, MerchandisingViewModel>(assetHandle, merchandisingInstance));

      UpdateLoadedIconPositions();
    }

    private void UpdateInstancePosition(HomeIcon homeIcon, MerchandisingViewModel merchandisingInstance, int index)
    {
      var parent = merchandisingInstance.transform.parent;

      // An instance already under its anchor is left alone; otherwise it is reparented with local
      // position and scale reset, then Refresh updates its orientation.
      if ( parent == HomeIconSlots[index] )
      {
        return;
      }

      merchandisingInstance.transform.SetParent(HomeIconSlots[index], false);
      merchandisingInstance.transform.localPosition = Vector3.zero;
      merchandisingInstance.transform.localScale = Vector3.one;
      merchandisingInstance.Refresh();
    }
  }
}
