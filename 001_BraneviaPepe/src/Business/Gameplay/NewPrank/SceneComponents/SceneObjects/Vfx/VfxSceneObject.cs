/*
 * Wraps an IPrankVfxComponent on the same object and turns its VfxFinished event into a one-time
 * callback. A non-null _onStopCallback marks a play in progress and makes a second play throw
 * PrankViewException. One-shot plays subscribe at once, so the effect's own end reports back.
 * Persistent plays subscribe only in Stop, so their finish is reported after a stop is requested.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Exceptions.PrankView;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Vfx
{
    public class VfxSceneObject : BaseSceneObject, IVfxSceneObject, IPlayingVfxSceneObject
    {
        #region IVfxSceneObject IMPLEMENTATION

        public bool IsActive
        {
            get { return GameObject.activeSelf; }
        }

        #endregion

        private IPrankVfxComponent _cachedVfxComponent;
        /// <summary>
        /// Looks up the component on first use and caches it.
        /// </summary>
        private IPrankVfxComponent _vfxComponent
        {
            get { return _cachedVfxComponent ?? (_cachedVfxComponent = GetComponent<IPrankVfxComponent>()); }
        }

        private OnVfxFinishedCallback _onStopCallback;

        /// <summary>
        /// This empty override makes no base call, so the base class Start logic doesn't run for
        /// this object.
        /// </summary>
        protected override void Start()
        {
        }

        public void PlayOneShot(OnVfxFinishedCallback callback)
        {
            if (_onStopCallback != null)
            {
                throw new PrankViewException("[VfxSceneObject::PlayOneShot] Trying to play an active Vfx");
            }
            
            _onStopCallback = callback;
            
            _vfxComponent.VfxFinished += OnVfxStopped;

            _vfxComponent.Play();
        }

        public IPlayingVfxSceneObject PlayPersistent(OnVfxFinishedCallback callback)
        {
            if (_onStopCallback != null)
            {
                throw new PrankViewException("[VfxSceneObject::PlayPersistent] Trying to play an active Vfx");
            }
            
            _onStopCallback = callback;
            
            _vfxComponent.Play();

            return this;
        }

        public void Stop()
        {
            _vfxComponent.VfxFinished += OnVfxStopped;
            
            _vfxComponent.Stop();
        }

        /// <summary>
        /// Unsubscribes and clears the stored callback before invoking it, so the callback may
        /// start a new play without hitting the active-play check.
        /// </summary>
        private void OnVfxStopped(IPrankVfxComponent vfxComponent)
        {
            vfxComponent.VfxFinished -= OnVfxStopped;

            var callback = _onStopCallback;
            _onStopCallback = null;

            if (callback != null)
            {
                callback(this);
            }
        }
    }
}
