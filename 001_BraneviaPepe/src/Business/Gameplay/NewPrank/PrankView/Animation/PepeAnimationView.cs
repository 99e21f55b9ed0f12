using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components;
using Branevia.Pepe.Common.Util.Animation;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Animation
{
    /// <summary>
    /// Plays the battle's animations: the maestro's sequence clips, whose events drive a skill, and
    /// the clips of single scene objects. The view is busy while the maestro sequence or an
    /// animation that must be waited for plays.
    /// </summary>
    public class PepeAnimationView : IAnimationView
    {
        private readonly IAnimationComponent _maestroAnimation;
        private readonly HashSet<IAnimationBuffer> _awaitedBuffers = new HashSet<IAnimationBuffer>();
        private bool _isBusy;

        public PepeAnimationView(IAnimationComponent maestroAnimation)
        {
            _maestroAnimation = maestroAnimation;
        }

        public event Action<bool> OnBusyStateChanged;

        public bool IsBusy
        {
            get => _isBusy;
            private set
            {
                if (_isBusy == value)
                {
                    return;
                }

                _isBusy = value;
                OnBusyStateChanged?.Invoke(_isBusy);
            }
        }

        public void PlaySceneMaestroAnimation(IList<AnimationClip> clips)
        {
            Play(_maestroAnimation.GetAnimationBuffer(), clips, _maestroAnimation.CanBlend, true);
        }

        public void PlaySceneObjectAnimation(IAnimationComponent sceneObject, IList<AnimationClip> clips, bool useBlend, bool needToWait)
        {
            Play(sceneObject.GetAnimationBuffer(), clips, useBlend && sceneObject.CanBlend, needToWait);
        }

        /// <summary>
        /// Stops waiting for the animations playing now; they go on, but the view is free again.
        /// </summary>
        public void ForceEndClip()
        {
            foreach (IAnimationBuffer buffer in _awaitedBuffers)
            {
                buffer.OnSequenceEnded -= OnSequenceEnded;
            }

            _awaitedBuffers.Clear();
            IsBusy = false;
        }

        public void Dispose()
        {
            ForceEndClip();
            OnBusyStateChanged = null;
        }

        private void Play(IAnimationBuffer buffer, IList<AnimationClip> clips, bool useBlend, bool needToWait)
        {
            if (buffer == null)
            {
                return;
            }

            if (needToWait && _awaitedBuffers.Add(buffer))
            {
                buffer.OnSequenceEnded += OnSequenceEnded;
                IsBusy = true;
            }

            buffer.PlayClips(clips, useBlend);
        }

        private void OnSequenceEnded(IAnimationBuffer buffer)
        {
            buffer.OnSequenceEnded -= OnSequenceEnded;
            _awaitedBuffers.Remove(buffer);
            IsBusy = _awaitedBuffers.Count > 0;
        }
    }
}
