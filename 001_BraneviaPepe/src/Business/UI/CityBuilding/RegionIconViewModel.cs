/*
 * Places a lock icon for a region on the canvas and plays its unlock sequence. Start reads the
 * region's config from RegionSetup, anchors the icon at the config's BankPosition and checks
 * ownership. An owned region destroys the icon; an unowned one shows its level requirement. Every
 * LateUpdate projects that world position through the touch camera onto the canvas. A matching
 * NewRegionMessage plays the unlock sequence at once in the CITY_BUILDER UI state; otherwise it is
 * stored and replayed on the next enable.
 */
using System;
using System.Collections;
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.CityBuilding;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Prank.Data;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Common.Util.UI;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.CityBuilding
{
    public class RegionIconViewModel : ViewModel
    {
        public string RegionId;

        public GameObject UnlockedIcon;
        public GameObject LockedIcon;

        /// <summary>
        /// Canvas-space offset added after projection, by default 0.1 units up from the anchor.
        /// </summary>
        public Vector2 IconOffset = new Vector2(0, 0.1f);
        public Vector3 TargetWorldPosition { get; private set; }

        public PropertyBinding<string> LevelRequirement;
        
        private RegionSetup _regionSetup;
        private RegionConfig _regionConfig;
        private Canvas _canvas;
        private RectTransform _canvasTransform;
        private WorldToCanvasPosition _worldToCanvas;

        /// <summary>
        /// Unlock message received outside CITY_BUILDER, kept until the next OnEnable and cleared
        /// when the unlock sequence ends.
        /// </summary>
        private NewRegionMessage _regionMessage;

        [UsedImplicitly]
        private void Start()
        {
            _regionSetup = RegionSetup.Instance;
            _regionConfig = _regionSetup.GetRegion(RegionId);
            if (_regionConfig == null)
            {
                throw new Exception("RegionAnchor needs a valid RegionId to work!");
            }

            TargetWorldPosition = _regionConfig.BankPosition;
            // The search starts at the parent, so a Canvas on this object itself is not used.
            _canvas = transform.parent.GetComponentInParent<Canvas>();
            _canvasTransform = _canvas.GetComponent<RectTransform>();
            _worldToCanvas = new WorldToCanvasPosition();
            CheckIfUnlocked();
        }
        
        private void CheckIfUnlocked()
        {
            InventoryFacade inventory = ServiceFactory.Instance.Resolve<InventoryFacade>();
            var playerItems = inventory.GetItemsByType(Gameplay.Inventory.Enumerations.EPlayerItemType.Region);
            var exists = playerItems.Any(s => s.ItemId.Equals(RegionId));
            if (exists)
            {
                Destroy(gameObject);
            }
            else
            {
                var regionItem = ServiceFactory.Instance.Resolve<GameItemFacade>()
                    .GetGameItemById(RegionId, GameItemType.Region) as GIRegion;

                if (regionItem != null)
                {
                    var requiredLevel = ServiceFactory.Instance.Resolve<LocalizationService>()
                        .GetRegionFormattedLevel(regionItem);
                    // A null or empty result leaves the requirement text empty; otherwise it is
                    // shown in upper case.
                    LevelRequirement.Value = string.IsNullOrEmpty(requiredLevel) ? string.Empty : requiredLevel.ToUpper();                    
                }
            }
        }

        [UsedImplicitly]
        private void LateUpdate()
        {
            TargetPositionToCanvas(TargetWorldPosition);
        }

        private void TargetPositionToCanvas(Vector3 targetPosition)
        {
            if (TouchCamera.TouchCameraInst != null)
            {
                transform.localPosition = _worldToCanvas.ConvertWorldToCanvasPosition(_canvasTransform,
                                              TouchCamera.TouchCameraInst.TargetCamera, targetPosition) + IconOffset;
            }
        }

        [UsedImplicitly]
        private void OnEnable()
        {
            MessageRouter.AddListener<NewRegionMessage>(OnNewRegion);
            
            if (_regionMessage != null)
            {
                // A stored unlock is replayed instead of the ownership check, which would destroy
                // the icon at once, with no animation, if the region is already owned.
                StartCoroutine(UnlockCoroutine(_regionMessage.RoutineSemaphore));
            }
            else
            {
                CheckIfUnlocked();                
            }

            // On the first enable OnEnable runs before Start, so _worldToCanvas is still null and
            // the first placement is left to LateUpdate.
            if (_worldToCanvas != null)
            {
                TargetPositionToCanvas(TargetWorldPosition);
            }
        }

        [UsedImplicitly]
        private void OnDisable()
        {
            MessageRouter.RemoveListener<NewRegionMessage>(OnNewRegion);
        }

        private void OnNewRegion(NewRegionMessage msg)
        {
            if (!string.Equals(msg.Region.RegionHash, RegionId))
            {
                return;
            }

            if (UIManagerUtils.IsAtUIState("CITY_BUILDER"))
            {
                StartCoroutine(UnlockCoroutine(msg.RoutineSemaphore));
            }
            else
            {
                _regionMessage = msg;
            }

        }

        private IEnumerator UnlockCoroutine(NewRegionMessage.RegionRoutineSemaphore semaphore)
        {
            while (!semaphore.UnlockIcon)
            {
                yield return null;
            }

            // Timeline once the semaphore allows it: the locked icon gets Unlock, 1.5 s later the
            // unlocked icon appears, 1.5 s later it gets Out, and 1 s after that the object is
            // destroyed, 4 s in all.
            var lockedAnimator = LockedIcon.GetComponent<Animator>();
            var unlockedAnimator = UnlockedIcon.GetComponent<Animator>();
            lockedAnimator.SetTrigger("Unlock");
            yield return new WaitForSeconds(1.5f);
            UnlockedIcon.SetActive(true);
            yield return new WaitForSeconds(1.5f);
            unlockedAnimator.SetTrigger("Out");
            yield return new WaitForSeconds(1f);
            _regionMessage = null;
            Destroy(gameObject);
        }
    }
}
