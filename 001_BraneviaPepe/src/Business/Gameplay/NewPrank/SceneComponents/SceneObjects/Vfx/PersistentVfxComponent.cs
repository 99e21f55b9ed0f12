/*
 * Drives a long-running effect through its Animator. Play activates the object and sets the
 * ActivationSpeed and EndSpeed parameters, and Stop fires the End trigger. VfxFinished is raised
 * only when OnStateExit reports leaving a state named End. IsPersistent is true, so the effect
 * lasts until Stop is called.
 */
using System;
using Branevia.Animation;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Vfx
{
    [RequireComponent(typeof(Animator))]
    public class PersistentVfxComponent : MonoBehaviour, IPrankVfxComponent, IAnimatorStateExitHandler
    {
        #region EVENTS

        public event Action<IPrankVfxComponent> VfxFinished;

        #endregion

        #region IPrankVfxComponent IMPLEMENTATION

        public bool IsPersistent
        {
            get { return true; }
        }

        public void Play()
        {
            // initialize first
            Initialize();
            
            gameObject.SetActive(true);

            // Speeds are the reciprocals of the configured durations, with the divisor clamped
            // above zero: 0.5 s gives speed 2, and 0 gives 10000.
            var activationSpeed = 1f / Mathf.Max(0.0001f, _activationDuration);
            var endSpeed = 1f / Mathf.Max(0.0001f, _endDuration);
            _animator.SetFloat("ActivationSpeed", activationSpeed);
            _animator.SetFloat("EndSpeed", endSpeed);
        }

        /// <summary>
        /// _animator is assigned only in Initialize, which only Play calls, so Play must run before
        /// Stop.
        /// </summary>
        public void Stop()
        {
            _animator.SetTrigger("End");
        }

        #endregion

        private Animator _animator;
        
        private bool _isInitialized;
        
        #region INITIALIZATION

        private void Initialize()
        {
            // no need to initialize multiple times
            if (_isInitialized)
            {
                return;
            }
            _isInitialized = true;

            _animator = GetComponent<Animator>();
        }

        #endregion

        [SerializeField]
        [UsedImplicitly]
        private float _activationDuration = 1f;

        [SerializeField]
        [UsedImplicitly]
        private float _endDuration = 1f;

        public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Exits from any other state are ignored, so only leaving the End state counts as
            // finished.
            if (!stateInfo.IsName("End"))
            {
                return;
            }
            
            // callback
            if (VfxFinished != null)
            {
                VfxFinished(this);
            }
        }
    }
}
