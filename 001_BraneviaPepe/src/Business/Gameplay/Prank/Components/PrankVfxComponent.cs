/*
 * MonoBehaviour that deactivates its GameObject after a visual effect's lifetime. It finds a
 * ParticleSystem or an Animator on the object, or else on its children, in the same order as
 * SceneVfx.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.Prank.Components
{
    public class PrankVfxComponent : MonoBehaviour
    {
        [SerializeField]
        private float _particleLifetime;

        private Animator _animator;

        private ParticleSystem _particleSystem;

        private float _lifeTime;
        private float _timeToDeactivate;

        private void Start()
        {
            _particleSystem = GetComponent<ParticleSystem>();
            if (_particleSystem == null)
            {
                _animator = GetComponent<Animator>();
            }

            if (_particleSystem == null && _animator == null)
            {
                _particleSystem = GetComponentInChildren<ParticleSystem>();
                if (_particleSystem == null)
                {
                    _animator = GetComponentInChildren<Animator>();
                }
            }

            if (_particleSystem != null)
            {
                // A zero serialized lifetime is replaced by the particle start lifetime
                // multiplier; for example, a duration of 1 plus a multiplier of 0.5 gives 1.5
                // seconds.
                if (Mathf.Approximately(_particleLifetime, 0))
                {
                    _particleLifetime = _particleSystem.main.startLifetimeMultiplier;
                }

                _lifeTime = _particleSystem.main.duration + _particleLifetime;
                _timeToDeactivate = _lifeTime;
            }
            else if (_animator != null)
            {
                _lifeTime = _animator.GetCurrentAnimatorStateInfo(0).length;
                _timeToDeactivate = _lifeTime;
            }
        }

        /// <summary>
        /// The first time, OnEnable runs before Start while _lifeTime is 0, so Start sets the
        /// countdown itself; later activations reset it here.
        /// </summary>
        private void OnEnable()
        {
            _timeToDeactivate = _lifeTime;
        }

        /// <summary>
        /// The check runs before the subtraction, so deactivation comes one frame after the
        /// countdown reaches zero. With neither component found, the lifetime is 0 and the object
        /// is hidden on its first Update.
        /// </summary>
        private void Update()
        {
            if (_timeToDeactivate <= 0)
            {
                gameObject.SetActive(false);
            }

            _timeToDeactivate -= Time.deltaTime;
        }
    }
}
