/*
 * Plays the fog over a region the player has not unlocked. At Start the fog object is deactivated
 * if the inventory already holds a Region item whose id equals RegionId; otherwise the animator's
 * Locked flag is set. While enabled it listens for NewRegionMessage. For a matching region it
 * waits until the message's semaphore allows the fog to lift, then clears Locked.
 */
using System;
using System.Collections;
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Prank.Data;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.CityBuilding
{
    [RequireComponent(typeof(Animator))]
    public class RegionFogViewModel : ViewModel
    {
        public string RegionId;

        /// <summary>
        /// Hashed once per instance, so the animator calls skip the string lookup.
        /// </summary>
        private readonly int _lockedHash = Animator.StringToHash("Locked");

        private Animator _animator;

        [UsedImplicitly]
        private void Start()
        {
            _animator = GetComponent<Animator>();
            CheckIfUnlocked();
        }

        private void CheckIfUnlocked()
        {
            if (_animator == null)
            {
                throw new Exception("RegionFogViewModel needs an animator to work.");
            }

            InventoryFacade inventory = ServiceFactory.Instance.Resolve<InventoryFacade>();
            var playerItems = inventory.GetItemsByType(Gameplay.Inventory.Enumerations.EPlayerItemType.Region);
            var exists = playerItems.Any(s => s.ItemId.Equals(RegionId));
            if (exists)
            {
                // Deactivating also runs OnDisable, which removes the message listener.
                gameObject.SetActive(false);
                return;
            }

            _animator.SetBool(_lockedHash, true);
        }

        [UsedImplicitly]
        private void OnEnable()
        {
            MessageRouter.AddListener<NewRegionMessage>(OnNewRegion);
        }

        [UsedImplicitly]
        private void OnDisable()
        {
            MessageRouter.RemoveListener<NewRegionMessage>(OnNewRegion);
        }
        
        private void OnNewRegion(NewRegionMessage msg)
        {
            // Incoming messages are matched by RegionHash against RegionId.
            if (!string.Equals(msg.Region.RegionHash, RegionId))
            {
                return;
            }

            StartCoroutine(UnlockRoutine(msg.RoutineSemaphore));
        }

        private IEnumerator UnlockRoutine(NewRegionMessage.RegionRoutineSemaphore semaphore)
        {
            // Polls once per frame; the coroutine ends if the object is deactivated or destroyed
            // before the flag is set.
            while (!semaphore.UnlockFog)
            {
                yield return null;
            }
            _animator.SetBool(_lockedHash, false);
        }
    }
}
