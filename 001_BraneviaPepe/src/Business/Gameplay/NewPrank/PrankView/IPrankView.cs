/*
 * Declares the battle view contract. IPrankView combines busy reporting, animation command
 * handling, flow event handling and disposal. It adds scene object registration and lookup by
 * identifier, plus camera, region and reaction setup. It also covers attacker and defender
 * selection and character creation through a callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.CommandHandler;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.FlowEventHandler;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Reaction;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components;
using EPrankTeam = Branevia.Pepe.Battle.Model.EPrankTeam;
using MaestroCameraComponent = Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components.MaestroCameraComponent;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView
{
    /// <summary>
    /// Shared across the view, loader, feedback and animation interfaces, so a caller can poll
    /// IsBusy or subscribe to the change event on any of them the same way. The event passes the
    /// new busy value.
    /// </summary>
    public interface INotifyBusyState
    {
        bool IsBusy { get; }
        event Action<bool> OnBusyStateChanged;
    }

    public interface IPrankView : INotifyBusyState, IAnimationCommandHandler, IFlowEventHandler, IDisposable
    {
        MaestroCameraComponent MaestroCamera { get; }

        /// <summary>
        /// Unlike IAnimationView, both flags default to true here, so a caller that omits them gets
        /// blending and waiting.
        /// </summary>
        void PlaySceneObjectAnimation(IAnimationComponent sceneObject, AnimationClip[] clips, bool blend = true, bool needToWait = true);
        void PlaySceneMaestroAnimation(AnimationClip[] clips);

        void AddSceneObject(string identifier, ISceneObject actor);
        void RemoveSceneObject(string identifier);

        IHelperComponent GetHelper(string helperIdentifier);
        ISceneObject GetSceneObject(string objectIdentifier);

        void SetCamera(string cameraIdentifier);

        void ResetScene();

        void SetAttacker(string attackerIdentifier);
        void SetDefenders(string[] defenderIdentifiers);

        /// <summary>
        /// Hands the created scene object to the callback instead of returning it, so the object
        /// may not be available yet when this call returns.
        /// </summary>
        void AddCharacter(string sceneObjectIdentifier, string characterId, string characterName, int characterSkin, EPrankTeam characterTeam, int teamOrder, Action<ISceneObject> callback);
        /// <summary>
        /// Returns an IEnumerator, so it can be run as a Unity coroutine.
        /// </summary>
        IEnumerator AddStatusVfx();

        void SetReactions(Dictionary<string, ESkillReaction> reactions);

        void SetRegion(string selectedRegion);
    }
}
