/*
 * Scene object that hides its GameObject once a visual effect has played out. Start looks for a
 * ParticleSystem, then an Animator, first on the object and then on its children, and takes a
 * lifetime from whichever it finds. OnEnable restarts the countdown from that lifetime, and Update
 * deactivates the object when the countdown reaches zero, so a re-enabled effect runs its full
 * time again. If neither component is found, the lifetime stays 0 and the first Update deactivates
 * the object.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Vfx
{
    [RequireComponent(typeof(IFollowerComponent))]
    public class SceneVfx : BaseSceneObject
    {
        /// <summary>
        /// Extra seconds added after the particle system's duration; if left at 0, Start replaces
        /// it with the system's start lifetime multiplier.
        /// </summary>
        [SerializeField]
        private float _particleLifetime;

        private Animator _animator;

        private ParticleSystem _particleSystem;

        private float _lifeTime;

        private float _timeToDeactivate;

        [UsedImplicitly]
        protected override void Start()
        {
            base.Start();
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
                if (Mathf.Approximately(_particleLifetime, 0))
                {
                    _particleLifetime = _particleSystem.main.startLifetimeMultiplier;
                }
                // For example, a duration of 2 and a start lifetime of 1.5 give 3.5 seconds,
                // leaving time for the last emitted particles to finish.
                _lifeTime = _particleSystem.main.duration + _particleLifetime;
                _timeToDeactivate = _lifeTime;
            }
            else if (_animator != null)
            {
                // Length of whichever state is playing on layer 0 at the moment Start runs.
                _lifeTime = _animator.GetCurrentAnimatorStateInfo(0).length;
                _timeToDeactivate = _lifeTime;
            }
        }

        [UsedImplicitly]
        private void OnEnable()
        {
            // On first activation Unity calls OnEnable before Start, while _lifeTime is still 0,
            // so Start sets the countdown itself; later activations reset it here.
            _timeToDeactivate = _lifeTime;
        }

        [UsedImplicitly]
        private void Update()
        {
            _timeToDeactivate -= Time.deltaTime;
            if (_timeToDeactivate <= 0)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
