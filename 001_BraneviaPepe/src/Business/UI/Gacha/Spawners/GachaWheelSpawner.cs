/*
 * ChangeGacha asks the assets provider for a wheel, and OnWheelLoaded either shows it, if it is
 * still the requested one, or parks it under the hidden holder. Showing means parenting it under
 * the wheel holder, activating it, passing the facade's gacha of that name to the wheel's
 * ViewModel and calling OnShow, then firing the in trigger and OnGachaLoaded. CloseCurrentGacha
 * fires the out trigger and forgets the wheel, leaving it active under the holder.
 */
using System;
using Branevia.Pepe.Business.Gameplay.Gacha;
using Branevia.Pepe.Business.Gameplay.Gacha.Setup;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Gacha.Spawners
{
    /// <summary>
    /// Shows one wheel at a time under the wheel holder. A wheel comes in with its "gatcha_in"
    /// trigger and leaves with "gatcha_out"; the screen hides it once the out animation ends.
    /// </summary>
    public class GachaWheelSpawner : IDisposable
    {
        private const string _inTrigger = "gatcha_in";
        private const string _outTrigger = "gatcha_out";

        public event Action OnGachaLoaded;

        private readonly IGachaAssetsProvider _assetsProvider;
        private readonly Transform _gachaPlaceHolder;
        private readonly Transform _hiddenPlaceHolder;
        private readonly GachaFacade _gachaFacade;

        private GachaImpl _requestedGacha;
        private GameObject _currentWheel;

        public GachaWheelSpawner(IGachaAssetsProvider assetsProvider, Transform gachaPlaceHolder, Transform hiddenPlaceHolder)
        {
            _assetsProvider = assetsProvider;
            _gachaPlaceHolder = gachaPlaceHolder;
            _hiddenPlaceHolder = hiddenPlaceHolder;
            _gachaFacade = ServiceFactory.Instance.Resolve<GachaFacade>();
        }

        public bool HasActiveGacha()
        {
            // A wheel that was parked or deactivated does not count.
            return _currentWheel != null && _currentWheel.activeSelf;
        }

        /// <summary>
        /// Only the last requested wheel is shown; a wheel that loads after another was asked for
        /// stays hidden.
        /// </summary>
        public void ChangeGacha(GachaImpl gachaImpl)
        {
            // A null request cancels loads in flight, since their wheels no longer match and get
            // parked.
            _requestedGacha = gachaImpl;
            if (gachaImpl != null)
            {
                _assetsProvider.LoadWheelObject(gachaImpl, OnWheelLoaded);
            }
        }

        public void CloseCurrentGacha()
        {
            if (_currentWheel == null)
            {
                return;
            }

            var animator = _currentWheel.GetComponent<Animator>();
            if (animator != null)
            {
                animator.SetTrigger(_outTrigger);
            }
            // Forgotten at once, so HasActiveGacha turns false and Dispose will not park this
            // wheel while its out animation plays.
            _currentWheel = null;
        }

        public void Dispose()
        {
            // Clearing the request sends wheels that load after Dispose straight to the hidden
            // holder.
            _requestedGacha = null;
            if (_currentWheel != null)
            {
                Park(_currentWheel);
                _currentWheel = null;
            }
        }

        private void OnWheelLoaded(GachaImpl gachaImpl, GameObject wheel)
        {
            if (gachaImpl != _requestedGacha)
            {
                Park(wheel);
                return;
            }

            _currentWheel = wheel;
            // Activated after parenting and before the ViewModel is filled, so OnShow and the in
            // trigger act on an active object.
            wheel.transform.SetParent(_gachaPlaceHolder, false);
            wheel.SetActive(true);

            // The ViewModel and the Animator are optional; a wheel without them is only placed and
            // activated.
            var viewModel = wheel.GetComponent<ViewModel>();
            if (viewModel != null)
            {
                viewModel.SetData(_gachaFacade.GetGachaByTag(gachaImpl.Name));
                viewModel.OnShow();
            }

            var animator = wheel.GetComponent<Animator>();
            if (animator != null)
            {
                animator.SetTrigger(_inTrigger);
            }

            OnGachaLoaded?.Invoke();
        }

        private void Park(GameObject wheel)
        {
            wheel.SetActive(false);
            wheel.transform.SetParent(_hiddenPlaceHolder, false);
        }
    }
}
