/*
 * Keeps animation clips per scene object, registered as a map from state name to clip list.
 * GetAnimation returns the clips for one state. PlayAnimation plays a state by scene object or by
 * id, and extra states can follow the main one. SetDefaultAnim stores a default state per
 * identifier, which ResetToDefault goes back to.
 */
using System.Collections.Generic;
using UnityEngine;

using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Animation
{
    public interface IAnimationManager
    {
        void RegisterAnimationStates(string sceneObjectId, Dictionary<string, IList<AnimationClip>> animationStates);
        void RemoveAnimations(string sceneObjectId);
        IList<AnimationClip> GetAnimation(string sceneObjectId, string state);
        void PlayAnimation(ISceneObject sceneObject, string state, bool useBlend, bool needToWait, params string[] extraStates);
        void PlayAnimation(string sceneObjectId, string state, bool useBlend, bool needToWait, params string[] extraStates);
        void SetDefaultAnim(string identifier, string defaultState);
        void ResetToDefault();
        void ForceEndClip();
    }
}
