/*
 * Declares a scene object: a Unity GameObject with a string identifier, render and mirror
 * positions, a settable layer, an OnChangeLayer event carrying an int, and a screen position
 * computed from a world offset. Component lookups accept only ISceneComponent types.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects
{
    public interface ISceneObject
    {
        event Action<int> OnChangeLayer;

        string Identifier { get; set; }

        GameObject GameObject { get; }

        Vector3 RenderPosition { get; }

        Vector3 MirrorPosition { get; }

        int Layer { get; set; }

        bool RenderAtParticleLayer { get; set; }

        T GetSceneComponentOfType<T>() where T : ISceneComponent;

        /// <summary>
        /// Fills the list the caller passes in rather than returning a new one.
        /// </summary>
        void GetSceneComponentsInChildren<T>(List<T> components) where T : ISceneComponent;

        Vector2 GetScreenPosition(Vector3 worldOffset);
    }
}
