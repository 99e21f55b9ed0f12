/*
 * Plays a list of clips on the scene maestro, reports busy state and is disposable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Animation.Handlers
{
    public interface ISceneMaestroAnimationHandler : INotifyBusyState, IDisposable
    {
        void PlayAnimationClip(IList<AnimationClip> clips);
    }
}
