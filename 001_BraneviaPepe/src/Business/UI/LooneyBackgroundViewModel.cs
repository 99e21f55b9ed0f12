/*
 * Chooses which region background to initialise when the UI changes view state on layer 0, and
 * when a RegionSelectedMessage names a region. Shop and building-upgrade states use the
 * ShopFacade's current region, collection states the CollectionFacade region, and GACHA the
 * current gacha's region. SHOP_GENERIC passes a null id, and other states pass an empty id unless
 * the change comes from or goes to LOADING_ERROR. ActivateRegionObj initialises the first
 * configured background whose RegionId matches and falls back to the default background when none
 * does. The background mask is enabled only in EVENT_QUESTS.
 */
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Management;
using Branevia.Pepe.Business.UI.UIMessages;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Misc;
using Branevia.UI.Base;
using Frictionless;
using UnityEngine;
using UnityEngine.Serialization;

namespace Branevia.Pepe.Business.UI
{
    public class LooneyBackgroundViewModel : ViewModel
    {
        /// <summary>
        /// Region id and background pairs; FormerlySerializedAs keeps values that were saved under
        /// the _regions field name.
        /// </summary>
        [SerializeField, FormerlySerializedAs("_regions")]
        private RegionBgObject[] _backgrounds;
        [SerializeField]
        private RegionBgObject _defaulBackground;
        public PropertyBinding<bool> EnableBackgroundMask;
        
        private void OnEnable()
        {
            UIManager.Instance.OnAfterViewStateChange += ResolveBackground;
        }

        private void OnDisable()
        {
            UIManager.Instance.OnAfterViewStateChange -= ResolveBackground;
        }

        public override void OnShow()
        {
            base.OnShow();
            // Applies the newest current state straight away, with an empty old state and layer 0,
            // so the background is right before the next state change.
            if (UIManager.Instance.CurrentStates.Count > 0)
            {
                ResolveBackground(string.Empty, UIManager.Instance.CurrentStates.Last(), 0, null);
            }
            UIManager.Instance.OnAfterViewStateChange += ResolveBackground;
            MessageRouter.AddListener<RegionSelectedMessage>(OnRegionSelectedMessageReceived);
        }

        public override void OnHide()
        {
            UIManager.Instance.OnAfterViewStateChange -= ResolveBackground;
            MessageRouter.RemoveListener<RegionSelectedMessage>(OnRegionSelectedMessageReceived);
            base.OnHide();
        }

        private void OnRegionSelectedMessageReceived(RegionSelectedMessage obj)
        {
            ActivateRegionObj(obj.RegionId);
        }

        private void ResolveBackground(string old, string current, int layer, object context)
        {
            // Only layer 0 changes choose a background; a change on any other layer returns early,
            // so it also leaves the mask as it was.
            if (layer != 0) return;

            if (current == "SHOP_GENERIC")
            {
                ResolveNewShop();
            }
            else if (current == "SHOP_BUILDINGS" || current == "BUILDING_UPGRADE")
            {
                ResolveShop();
            }
            else if (current == "COLLECTION" || current == "COLLECTION_STATS")
            {
                ResolveColection();
            }
            else if (current == "GACHA")
            {
                ResolveGacha();
            }
            else if (IsNotRunningLoadingError(old, current))
            {
                // Other states ask for an empty region id, which falls back to the default
                // background unless an entry has an empty RegionId.
                ActivateRegionObj(string.Empty);
            }

            EnableBackgroundMask.Value = current == "EVENT_QUESTS";
        }

        private bool IsNotRunningLoadingError(string oldState, string currentState)
        {
            // When called from OnShow the old state is empty, so in effect only the current state
            // is tested.
            return !oldState.Equals("LOADING_ERROR")
                   && !currentState.Equals("LOADING_ERROR");
        }

        private void ResolveNewShop()
        {
            // Passes a null id, which matches only an entry whose RegionId is null; otherwise the
            // default background is used.
            ActivateRegionObj(null);
        }
        private void ResolveShop()
        {
            string regionId = ServiceFactory.Instance.Resolve<ShopFacade>().GetCurrentRegionId();
            ActivateRegionObj(regionId);
        }

        private void ResolveColection()
        {
            string regionId = ServiceFactory.Instance.Resolve<CollectionFacade>().Region;
            ActivateRegionObj(regionId);
        }

        private void ResolveGacha()
        {
            var gacha = ServiceFactory.Instance.Resolve<GachaFacade>().CurrentGacha;
            // With no current gacha, the background stays as it was.
            if (gacha == null) return;

            ActivateRegionObj(gacha.RegionId);
        }

        private void ActivateRegionObj(string regionId)
        {
            for (int i = 0; i < _backgrounds.Length; ++i)
            {
                var region = _backgrounds[i];
                // Null entries are skipped and the first match returns. This happens even when the
                // match has no BackgroundObject, and then the default is not used.
                if (region != null && region.RegionId == regionId)
                {
                    if (region.BackgroundObject != null)
                    {
                        region.BackgroundObject.InitializeBackground();
                    }
                    return;
                }
            }
            
            if (_defaulBackground != null && _defaulBackground.BackgroundObject != null) _defaulBackground.BackgroundObject.InitializeBackground();
        }
    }

    /// <summary>
    /// Serializable so the pairs can be edited as array entries in the Unity inspector.
    /// </summary>
    [System.Serializable]
    public class RegionBgObject
    {
        public string RegionId;
        public UIBackgroundController BackgroundObject;
    }
}
