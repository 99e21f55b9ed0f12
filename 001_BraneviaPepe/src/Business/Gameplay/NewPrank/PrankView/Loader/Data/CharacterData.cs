/*
 * Holds a loaded character's scene object, state animations keyed by name, prank skill ids and
 * prop-id overrides, all fixed at construction.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Loader.Data
{
    public class CharacterData
    {
        public CharacterData(ISceneObject sceneObject, 
            Dictionary<string, IList<AnimationClip>> animations,
            List<string> skills,
            Dictionary<string, string> propOverrides)
        {
            SceneObject = sceneObject;
            CharacterAnimations = animations;
            Skills = skills;
            PropOverrides = propOverrides;
        }

        public ISceneObject SceneObject { get; private set; }
        /// <summary>
        /// Both dictionaries come from CharacterLoader with case-insensitive keys; the references
        /// are stored as given.
        /// </summary>
        public Dictionary<string, IList<AnimationClip>> CharacterAnimations { get; private set; }
        public List<string> Skills { get; private set; }
        public Dictionary<string, string> PropOverrides { get; private set; }
    }
}
