/*
 * Single entry point for scene animation. It plays clips either on the scene maestro or on one
 * object's animation component, and can force the current clip to end. It also reports busy state
 * and is disposable.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Animation
{
    public interface IAnimationView : INotifyBusyState, IDisposable
    {
        void PlaySceneMaestroAnimation(IList<AnimationClip> clips);
        void PlaySceneObjectAnimation(IAnimationComponent sceneObject, IList<AnimationClip> clips, bool useBlend, bool needToWait);
        void ForceEndClip();
    }
}
