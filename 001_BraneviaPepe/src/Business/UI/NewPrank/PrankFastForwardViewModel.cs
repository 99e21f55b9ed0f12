/*
 * Controls battle playback speed on the prank screen. The fast-forward button cycles an index
 * through the serialized time-scale array and applies the matching Time.timeScale and sound
 * snapshot. The index is cached in _battleTimeScale and written to the game config on each change,
 * so it is kept as the player's preference. On show, a coroutine waits for the prank to be ready
 * before restoring the stored speed. On hide, the time scale returns to 1, and the config is saved
 * only if the index differs from the last applied one.
 */
using System.Collections;
using Branevia.Messaging;
using Branevia.Pepe.Business;
using Branevia.Pepe.Business.Gameplay.NewPrank;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.InputHandler;
using Branevia.Pepe.Business.Manager;
using Branevia.Pepe.Business.Manager.Audio;
using Branevia.Pepe.Common;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.Storage;
using Branevia.Pepe.Core.Storage.DataProvider;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.NewPrank {

    public class PrankFastForwardViewModel : ViewModel {
        public PropertyBinding<bool> AutoBattle;
        public PropertyBinding<int> FastForwardIndex;

        [SerializeField]
        [UsedImplicitly]
        float[] _fastForwardTimeScales = null;

        [SerializeField]
        [UsedImplicitly]
        PrankFastForwardSoundController _prankFastForwardSoundController = null;

        /// <summary>
        /// Index last applied by SetLastSpeed or recorded at hide; OnHide compares against it to
        /// decide whether Save is needed.
        /// </summary>
        int _lastTimeScaleIndex;
        IGameConfigDataProvider _configDataProvider;
        int? _battleTimeScale;

        IGameConfigDataProvider _gameConfig {
            get {
                return _configDataProvider ??
                       (_configDataProvider = ServiceFactory.Instance.Resolve<IClientDataStorage>().GameConfigDataProvider);
            }
        }

        /// Current time scale index of the battle for the player using this device
        /// We always store this as the the player's preference 
        public int BattleTimeScaleIndex {
            set {
                _battleTimeScale = value;
                _gameConfig.SetBattleSpeed(value);
            }
            // Reads the config only on first access; later reads return the cache, which the
            // setter keeps in step.
            get { return _battleTimeScale ?? (_battleTimeScale = _gameConfig.GetBattleSpeed()).Value; }
        }

        void SetLastSpeed() {
            // A stored index outside the array, for example 3 when only three scales exist, is
            // reset to 0 and written back, and the time scale is forced to 1.
            if (BattleTimeScaleIndex < 0 || BattleTimeScaleIndex >= _fastForwardTimeScales.Length) {
                Time.timeScale           = 1f;
                FastForwardIndex.Value = 0;
                BattleTimeScaleIndex     = 0;
            } else {
                Time.timeScale           = _fastForwardTimeScales[BattleTimeScaleIndex];
                FastForwardIndex.Value = BattleTimeScaleIndex;
            }

            _lastTimeScaleIndex = BattleTimeScaleIndex;
            _prankFastForwardSoundController.SetSnapshotIndex(_lastTimeScaleIndex);
        }

        IEnumerator WaitLoadingToChangeSpeed() {
            var prankFacade = ServiceFactory.Instance.Resolve<NewPrankFacade>();
            // Polls once per frame until a maestro exists and reports ready, so the speed is not
            // applied before the prank has loaded.
            while (prankFacade.PrankMaestro == null || !prankFacade.PrankMaestro.IsPrankReady) {
                yield return null;
            }

            SetLastSpeed();
        }

        public override void OnShow() {
            base.OnShow();
            AutoBattle.Value = false;
            StartCoroutine(WaitLoadingToChangeSpeed());
        }

        public override void OnHide() {
            StopAllCoroutines();
            Time.timeScale = 1f;
            if(BattleTimeScaleIndex != _lastTimeScaleIndex) {
                _lastTimeScaleIndex = BattleTimeScaleIndex;
                _gameConfig.Save();
            }
            _prankFastForwardSoundController.SetDefaultSnapshot();
            base.OnHide();
        }

        public void OnFastForwardClick() {
            if (_fastForwardTimeScales.Length == 0)
                return;
            
            // Wraps around: with three scales, index 2 becomes (2+1)%3 = 0. The setter updates the
            // config, but it is only saved in OnHide.
            BattleTimeScaleIndex = (BattleTimeScaleIndex + 1) % _fastForwardTimeScales.Length;
            FastForwardIndex.Value = BattleTimeScaleIndex;
            Time.timeScale = _fastForwardTimeScales[BattleTimeScaleIndex];
            _prankFastForwardSoundController.SetSnapshotIndex(BattleTimeScaleIndex);
        }

        public void OnAutoBattleClick() {
            var newValue = !AutoBattle.Value;
            // The message carries the toggled value and is raised before the binding changes.
            MessageRouter.RaiseMessage(new OnAutoBattleButtonClick {
                AutoBattleOn = newValue
            });
            AutoBattle.Value = newValue;
        }
    }
}
