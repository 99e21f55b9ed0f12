/*
 * Plays a self-timed particle effect. Play finds the child ParticleSystem once, computes how long
 * the effect should last and activates the object. Update then counts that time down each frame
 * and calls Stop, which deactivates the object and raises VfxFinished with this component.
 * IsPersistent is false, so the effect ends without Stop being requested.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Vfx
{
    public class OneShotVfxComponent : MonoBehaviour, IPrankVfxComponent
    {
        #region EVENTS

        public event Action<IPrankVfxComponent> VfxFinished;

        #endregion

        #region IPrankVfxComponent IMPLEMENTATION

        public bool IsPersistent
        {
            get { return false; }
        }

        public void Play()
        {
            Initialize();
            
            // This is set before activation so the first Update sees the full duration.
            _timeToDeactivate = GetParticleLifetime();

            gameObject.SetActive(true);
        }

        public void Stop()
        {
            gameObject.SetActive(false);
            
            // CALLBACK FINISH
            if (VfxFinished != null)
            {
                VfxFinished(this);
            }
        }

        #endregion

        #region INITIALIZATION

        private void Initialize()
        {
            // no need to initialize multiple times
            if (_isInitialized)
            {
                return;
            }
            _isInitialized = true;
            
            // Passing true includes inactive children, since the object may still be inactive when
            // Play runs.
            _particleSystem = GetComponentInChildren<ParticleSystem>(true);
        }

        #endregion

        [SerializeField]
        [UsedImplicitly]
        private float _particleLifetime;

        private ParticleSystem _particleSystem;
        private float _timeToDeactivate;
        
        private bool _isInitialized;

        /// <summary>
        /// With a ParticleSystem, the result is its main duration plus _particleLifetime, or plus
        /// startLifetimeMultiplier when _particleLifetime is about zero: duration 2 and multiplier
        /// 1.5 give 3.5 seconds. Without one, _particleLifetime alone is used, and a value of 0
        /// stops the effect on the next Update.
        /// </summary>
        private float GetParticleLifetime()
        {
            if (_particleSystem != null)
            {
                var lifetime = _particleLifetime;
                if (Mathf.Approximately(_particleLifetime, 0))
                {
                    // get system lifetime uniform modifier
                    lifetime = _particleSystem.main.startLifetimeMultiplier;
                }
                
                // start duration duration + the lifetime of particles = particle system duration
                return _particleSystem.main.duration + lifetime;
            }
            return _particleLifetime;
        }

        /// <summary>
        /// Unity calls this only while the object is active, so deactivating in Stop also ends the
        /// countdown.
        /// </summary>
        private void Update()
        {
            _timeToDeactivate -= Time.deltaTime;

            if (_timeToDeactivate <= 0f)
            {
                Stop();
            }
        }
    }
}
