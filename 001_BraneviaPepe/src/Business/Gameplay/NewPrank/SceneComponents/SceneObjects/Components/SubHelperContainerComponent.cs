/*
 * On Start, looks up six named direct children of this object and registers a helper for each one
 * found in SubHelpers, keyed by the name of its ESubHelper value. FindNode reuses a child's
 * existing ISubHelperComponent or adds a SubHelperComponent, then sets its helper type. A camera
 * child also gets a disabled Camera if it has none. Children that are not found are left out of
 * the dictionary, so readers must expect missing keys.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Helpers;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components
{
    /// <summary>
    /// Component responsible to locate sub-helpers (nodes) in a scene object
    /// </summary>
    public class SubHelperContainerComponent : BaseSceneComponent, ISubHelperContainerComponent
    {
        /// <summary>
        /// Child names read by position in Start, so reordering this array changes which node is
        /// bound to which ESubHelper.
        /// </summary>
        public string[] ImportantNodes { get; private set; }
        public Dictionary<string, IHelperComponent> SubHelpers { get; private set; }

        #region Unity Events

        protected void Start()
        {
            ImportantNodes = new[] {"camera_char", "FX_loc", "FX_loc1", "FX_loc2", "FX_loc3", "Prop"};
            // Keys are enum names, and the ignore-case comparer lets "camera" and "Camera" find
            // the same entry.
            SubHelpers = new Dictionary<string, IHelperComponent>(StringComparer.OrdinalIgnoreCase);

            FindNode(ImportantNodes[0], ESubHelper.Camera, string.Empty);
            FindNode(ImportantNodes[1], ESubHelper.Vfx, string.Empty);
            // If "FX_loc1" is missing, this falls back to "FX_loc", so Vfx and Vfx1 can end up
            // holding the same transform.
            FindNode(ImportantNodes[2], ESubHelper.Vfx1, ImportantNodes[1]);
            FindNode(ImportantNodes[3], ESubHelper.Vfx2, string.Empty);
            FindNode(ImportantNodes[4], ESubHelper.Vfx3, string.Empty);
            FindNode(ImportantNodes[5], ESubHelper.Prop, string.Empty);
        }

        #endregion

        #region Private Methods

        private void FindNode(string nodeName, ESubHelper type, string alternativeName = "")
        {
            // A name without slashes is matched only against direct children, not deeper
            // descendants.
            Transform nodeTransform = transform.Find(nodeName);

            if (nodeTransform == null && !string.IsNullOrEmpty(alternativeName))
            {
                nodeTransform = transform.Find(alternativeName);
            }

            if (nodeTransform != null)
            {
                ISubHelperComponent subHelper = nodeTransform.GetComponent<ISubHelperComponent>() ??
                                                nodeTransform.gameObject.AddComponent<SubHelperComponent>();

                // The indexer overwrites rather than throwing, so running the same type twice
                // keeps the later helper.
                SubHelpers[type.ToString()] = subHelper;

                if (type == ESubHelper.Camera)
                {
                    subHelper.Type = EHelper.Camera1;

                    Camera cam = nodeTransform.GetComponent<Camera>();
                    if (cam == null)
                    {
                        // The added camera starts disabled so it does not render until something
                        // enables it.
                        nodeTransform.gameObject.AddComponent<Camera>().enabled = false;
                    }
                }
                else if (type == ESubHelper.Prop)
                {
                    subHelper.Type = EHelper.CharacterProp;
                }
                else
                {
                    // Every Vfx variant (Vfx, Vfx1, Vfx2, Vfx3) maps to the same CharacterVfx
                    // helper type.
                    subHelper.Type = EHelper.CharacterVfx;
                }
            }
        }

        #endregion
    }
}
