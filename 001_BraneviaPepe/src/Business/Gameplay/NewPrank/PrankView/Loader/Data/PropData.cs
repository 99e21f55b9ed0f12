/*
 * Holds a prop's id, prefab transform and named animation clips.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Loader.Data
{
    public class PropData
    {
        /// <summary>
        /// This field is public and writable, unlike the get-only properties below.
        /// </summary>
        public Dictionary<string, IList<AnimationClip>> PropAnimations;

        public PropData(string id, Transform propPrefab, Dictionary<string,IList<AnimationClip>> animations)
        {
            Id = id;
            PropPrefab = propPrefab;
            PropAnimations = animations;
        }

        public string Id { get; private set; }
        public Transform PropPrefab { get; private set; }
    }
}
