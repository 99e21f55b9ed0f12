using System;
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.AnimationToolNew.Model
{
    /// <summary>
    /// A prop's asset: its prefab and the clip of each of its animation states.
    /// </summary>
    public class PropImplNew : ScriptableObject
    {
        public GameObject Prefab;
        public List<PropAnimationState> AnimationStates = new List<PropAnimationState>();
    }

    [Serializable]
    public class PropAnimationState
    {
        public string State;
        public AnimationClip Clip;
    }
}
