/*
 * Advances a gacha reference's CurrentPosition once its NextRotationTime has passed by server
 * time, wrapping to the first model after the last. It then asks the provider to refresh and
 * raises OnGachaRotated when the response arrives. The reference counts as rotating only when
 * NextRotationTime is positive. A coroutine, started and stopped explicitly, polls once per frame,
 * and WaitingServerResponse prevents a second rotation while a refresh is pending.
 */
namespace Branevia.Pepe.Core.PepePlatform.Facade.Gacha
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Services.GameItem.Model.PrioritizedModelReference;
    using UnityEngine;
    using Util;

    public class GachaRotationSystem : IGachaRotationSystem
    {
        public event Action OnGachaRotated;
        /// <summary>
        /// Can be negative once the rotation time has passed. The raw value is read as
        /// milliseconds.
        /// </summary>
        public TimeSpan TimeLeftToNextRotation => CurrentGachaHasRotation ? TimeSpan.FromMilliseconds(GetTimeLeftToNextRotation()) : TimeSpan.Zero;
        public bool CurrentGachaHasRotation { get; private set; }
        public bool WaitingServerResponse { get; private set; }

        private readonly IGachaConfigurationProvider _gachaConfigurationProvider;
        private Coroutine _gachaRefreshTimerCr;
        private PrioritizedModelReference _gachaConfigurationItem;
        private readonly GlobalTimeFacade _globalTime;
        private bool _updatingRotationTime;

        public GachaRotationSystem(IGachaConfigurationProvider gachaConfigurationProvider)
        {
            _gachaConfigurationProvider = gachaConfigurationProvider;
            _globalTime = Frictionless.ServiceFactory.Instance.Resolve<GlobalTimeFacade>();
        }

        /// <summary>
        /// Example: NextRotationTime 10000 and server time 9000 give 1000 ms left.
        /// </summary>
        private long GetTimeLeftToNextRotation() => CurrentGachaHasRotation ? _gachaConfigurationItem.NextRotationTime - _globalTime.ServerTime() : 0;

        public void SetGachaConfigurationItem(PrioritizedModelReference gachaConfigurationItem)
        {
            _gachaConfigurationItem = gachaConfigurationItem;
            // A null reference, or a NextRotationTime of zero or less, disables rotation.
            CurrentGachaHasRotation = gachaConfigurationItem != null && gachaConfigurationItem.NextRotationTime > 0;
        }

        public void RotateGacha()
        {
            if (!CurrentGachaHasRotation || WaitingServerResponse || GetTimeLeftToNextRotation() > 0)
                return;

            // Wraps around: with 3 models and position 2, the next position is 0.
            if (_gachaConfigurationItem.CurrentPosition + 1 < _gachaConfigurationItem.ModelReferences.Count)
                _gachaConfigurationItem.CurrentPosition++;
            else
                _gachaConfigurationItem.CurrentPosition = 0;

            // CurrentPosition has already changed on the shared reference.
            // GachaController.CurrentGacha follows it only on its next SelectGacha.
            WaitingServerResponse = true;
            _gachaConfigurationProvider.RefreshGacha(OnResponse);
        }

        /// <summary>
        /// The refreshed items are ignored. The flag is cleared before the event, so subscribers
        /// see spinning allowed again.
        /// </summary>
        private void OnResponse(List<Business.Gameplay.Inventory.PlayerItem> refreshedItems)
        {
            WaitingServerResponse = false;
            OnGachaRotated?.Invoke();
        }

        public void StartGachaRotationTimer()
        {
            _updatingRotationTime = true;
            _gachaRefreshTimerCr = EventProxy.StartCoroutine(GachaRotationTimerCr());
        }

        private IEnumerator GachaRotationTimerCr()
        {
            while (_updatingRotationTime)
            {
                long time = GetTimeLeftToNextRotation();
                // RotateGacha repeats these checks, so this pre-check only avoids the call.
                if(time <= 0 && !WaitingServerResponse)
                    RotateGacha();
                yield return null;
            }
        }

        public void StopGachaRotationTimer()
        {
            // Clearing the loop flag ends the coroutine's loop even if no handle was stored.
            _updatingRotationTime = false;
            if (_gachaRefreshTimerCr != null)
                EventProxy.StopCoroutine(_gachaRefreshTimerCr);
        }
    }
}
