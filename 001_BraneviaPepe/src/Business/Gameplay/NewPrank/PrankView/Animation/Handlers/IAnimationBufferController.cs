/*
 * Plays a list of animation clips on a buffered scene object and reports busy state. By default it
 * blends and does not wait.
 */
using System.Collections.Generic;
using Branevia.Pepe.Common.Util.Animation;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Animation.Handlers
{
    public interface IAnimationBufferController : INotifyBusyState
    {
        void PlayAnimationClip(IAnimationBuffer sceneObject, IList<AnimationClip> clips, bool useBlend = true, bool needToWait = false);
    }
}
