/*
 * Animation view that does nothing. Every play call returns immediately, and IsBusy is always
 * false. Anything that waits on it for idle therefore proceeds at once.
 */
using System;
using System.Collections.Generic;

using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components;

using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Animation
{
    public class DebugLogAnimationView : IAnimationView
    {
        public bool IsBusy => false;
        /// <summary>
        /// Nothing in this class raises this event, which matches a view that never becomes busy.
        /// </summary>
        public event Action<bool> OnBusyStateChanged;
        
        public void Dispose()
        {
        }

        public void PlaySceneMaestroAnimation(IList<AnimationClip> clips)
        {
        }

        public void PlaySceneObjectAnimation(IAnimationComponent sceneObject, IList<AnimationClip> clips, bool useBlend, bool needToWait)
        {
        }

        public void ForceEndClip()
        {
        }
    }
}
