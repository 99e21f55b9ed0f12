/*
 * Plays a list of clips on an actor's animation component, with explicit blend and wait flags. It
 * reports busy state and is disposable.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Animation.Handlers
{
    public interface ISceneActorAnimationHandler : INotifyBusyState, IDisposable
    {
        void PlayAnimationClip(IAnimationComponent objectRef, IList<AnimationClip> clips, bool useBlend, bool needToWait);
    }
}
