/*
 * Drives how a house looks while it is locked and while it is being restored. Awake collects
 * per-renderer materials; SetLockState greys them with a shader keyword or fades their brightness
 * along a curve. SetHouseLocked spawns an effect prefab once and subscribes to animator state
 * exits. The state constants are pushed to the animator's houseStates integer. When the "restored"
 * state exits, or the object is re-enabled mid-restore, DisableLock resets brightness and scale
 * and hides the effect. Start registers the transform with culling, and OnDestroy unregisters it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Branevia.Animation;
using Branevia.Pepe.Battle.Common;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Branevia.Pepe.Business.Gameplay.CityBuilding
{
    public class HouseLockStateBehaviour : MonoBehaviour
    {
        private const string _toggleGrayscaleString = "TOGGLE_GRAYSCALE";
        private const string _restoringStateName = "restored";
        /// <summary>
        /// Values written to the houseStates animator integer through SetAnimatorHouseState.
        /// </summary>
        private const int _stateRestorable = 1;
        private const int _stateWaiting = 2;
        private const int _stateRestoring = 3;
        private const int _stateRestored = 4;
        
        private readonly Util.LazyObject<int> _houseStatesAnimatorParameterId =
            new Util.LazyObject<int>(() => Animator.StringToHash("houseStates"));
        
        private int _brightnessId;
        
        private List<Material> _houseMaterialList;
        private GameObject _effectGo;
        private bool _locked;
        private Animator _animator;
        /// <summary>
        /// Last state requested; it is stored even when no animator exists yet, so OnEnable can
        /// resend it later.
        /// </summary>
        private int _currentLockState;
        private string _houseItemId;

        public Action OnEnableCallback;

        void Awake()
        {
            _brightnessId = Shader.PropertyToID("_Brightness");
            _houseMaterialList = new List<Material>();
            
            // The renderer list is used only inside this using block, which disposes it.
            using (var renderers = Pepe.Battle.Common.PooledList<Renderer>.Get())
            {
                GetComponentsInChildren(renderers);
                for (var i = 0; i < renderers.Count; i++)
                {
                    // Reading Renderer.material gives a per-renderer material instance, so keyword
                    // and brightness changes affect only this house.
                    _houseMaterialList.Add(renderers[i].material);
                }
            }
        }

        void Start()
        {
            CityBuilderObjectCulling.Instance.RegisterObject(this.transform);
        }

        private void OnEnable()
        {
            if (OnEnableCallback != null)
            {
                // Runs next frame; NotifyObservers checks for null again because OnDestroy may
                // clear the callback before then.
                Util.EventProxy.InvokeNextFrame(NotifyObservers);
            }

            // A house re-enabled while in the restoring state is finished here: the lock is
            // removed and the state moves to restored before it is resent.
            if (_currentLockState == _stateRestoring)
            {
                DisableLock();
                _currentLockState = _stateRestored;
            }
            
            // Resends the stored state; this does nothing to the animator until SetHouseLocked has
            // assigned one.
            SetAnimatorHouseState(_currentLockState);
        }

        private void OnEffectAnimatorStateExit(object sender, ExitEventArgs e)
        {
            // Only the exit of the state named "restored" ends the lock; exits of other states are
            // ignored.
            if (e.AnimatorStateInfo.IsName(_restoringStateName))
            {
                DisableLock();
                SetAnimatorHouseState(_stateRestored);
            }
        }

        private void SetAnimatorHouseState(int lockState)
        {
            _currentLockState = lockState;
            // Without an animator, only the stored value changes.
            if(_animator != null) _animator.SetInteger(_houseStatesAnimatorParameterId.Value, lockState);
        }

        private void NotifyObservers()
        {
            if (OnEnableCallback != null)
            {
                OnEnableCallback();
            }
        }

        void OnDestroy()
        {
            OnEnableCallback = null;
            CityBuilderObjectCulling.Instance.UnregisterObject(this.transform);
        }

        /// <summary>
        /// Set the lock state of a given house. Lock status defines the house's appearance (B&amp;W or Color)
        /// </summary>
        /// <param name="unlocked"> If true, unlocks house. </param>
        /// <param name="brightnessCurve">Curve containing all keyframes for the unlocking effect.</param>
        public void SetLockState(bool unlocked, AnimationCurve brightnessCurve )
        {
            // Locking only enables the grayscale keyword. Unlocking starts a coroutine, which
            // Unity allows only on an active object, that animates brightness and removes the
            // keyword when the curve ends.
            if (!unlocked)
            {
                for (var i = 0; i < _houseMaterialList.Count; i++)
                {
                    _houseMaterialList[i].EnableKeyword(_toggleGrayscaleString);
                }
            }
            else
            {
                StartCoroutine(UnlockHouseEffect(brightnessCurve));
            }
        }

        public void SetHouseWaitingRestoreFeedback(string restoringGameItemId)
        {
            // Only the house whose item id, set by SetHouseLocked, matches the id being restored
            // enters the waiting state; other houses ignore the call.
            if (_houseItemId == restoringGameItemId)
            {
                SetAnimatorHouseState(_stateWaiting);
            }
        }

        public void SetRestoredHouseFeedback()
        {
            // The later exit of the "restored" animator state calls DisableLock through
            // OnEffectAnimatorStateExit.
            SetAnimatorHouseState(_stateRestoring);
        }

        public void SetHouseLocked(GameObject effectPrefab, string gameItemId)
        {
            if (effectPrefab == null)
            {
                Debug.LogError("Cloud prefab is NULL while trying to set up a house");
                return;
            }
            
            // Setup runs once per house; a non-null _animator means later calls keep the first
            // prefab and item id. An Animator must be on this object, and the effect is parented
            // to this transform.
            if (_animator == null)
            {
                _effectGo = Instantiate(effectPrefab, this.transform);
                _houseItemId = gameItemId;
                _animator = GetComponent<Animator>();
                _animator.Rebind();
                // The added component forwards OnStateExit calls to OnEffectAnimatorStateExit
                // through its StateExited event.
                var effectExitState = _animator.gameObject.AddComponent<EffectExitState>();
                effectExitState.StateExited += OnEffectAnimatorStateExit;
                _effectGo.SetActive(true);
            }
        }

        public void SetRestorableState()
        {
            SetAnimatorHouseState(_stateRestorable);
            // _locked gates DisableLock, and only this method sets it, so a house never made
            // restorable keeps its look when DisableLock runs.
            _locked = true;
        }

        public void DisableLock()
        {
            if (!_locked)
            {
                return;
            }
            
            // Brightness 1.0 and unit scale give the house its normal look, and the effect object
            // is hidden.
            for (var i = 0; i < _houseMaterialList.Count; i++)
            {
                _houseMaterialList[i].SetFloat(_brightnessId, 1.0f);
            }

            this.gameObject.transform.localScale = Vector3.one;
            _effectGo.SetActive(false);
        }
        
        #region Unlock House Effect
        private IEnumerator UnlockHouseEffect(AnimationCurve brightnessCurve)
        {
            var timer = 0.0f;

            // Loops until the time of the curve's last key; with a last key at 2 s at 60 fps, this
            // takes about 120 frames. The final frame may evaluate slightly past the end.
            while (timer < brightnessCurve.keys[brightnessCurve.length-1].time)
            {
                timer += Time.deltaTime;
                for (var i = 0; i < _houseMaterialList.Count; i++)
                {
                    _houseMaterialList[i].SetFloat(_brightnessId,brightnessCurve.Evaluate(timer));
                }
                yield return null;
            }
            // Grayscale is turned off only after the brightness curve has finished.
            for (var i = 0; i < _houseMaterialList.Count; i++)
            {
                _houseMaterialList[i].DisableKeyword(_toggleGrayscaleString);
            }
           
        }
        #endregion

        /// <summary>
        /// Carries the animator, state info and layer from an OnStateExit callback to subscribers.
        /// </summary>
        private class ExitEventArgs : EventArgs
        {
            public readonly Animator Animator;
            public readonly AnimatorStateInfo AnimatorStateInfo;
            public readonly int LayerIndex;

            public ExitEventArgs(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
            {
                Animator = animator;
                AnimatorStateInfo = animatorStateInfo;
                LayerIndex = layerIndex;
            }
        }

        private class EffectExitState : MonoBehaviour, IAnimatorStateExitHandler
        {
            public event EventHandler<ExitEventArgs> StateExited;

            public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
            {
                if (StateExited != null)
                {
                    StateExited(this, new ExitEventArgs(animator, stateInfo, layerIndex));
                }
            }
        }
    }
}
