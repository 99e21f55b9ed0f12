/*
 * Holds serialized per-character behaviour settings: walk speed, the rotation used when the
 * character is selected, and a list of weighted idle behaviours.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Common.CharacterBuild.Data
{
    [Serializable]
    public class CharacterBehaviorData
    {
        public float WalkSpeed => _walkSpeed;
        public float CharacterSelectedRotation => _characterSelectedRotation;
        /// <summary>
        /// Returns a new copy on each read, so callers cannot change the serialized list. A null
        /// field yields an empty list.
        /// </summary>
        public List<IdleBehavior> IdleBehavior => _idleBehavior != null
            ? new List<IdleBehavior>(_idleBehavior)
            : new List<IdleBehavior>();

        [SerializeField] private List<IdleBehavior> _idleBehavior;
        [SerializeField] private float _walkSpeed = 1.0f;
        [SerializeField] private float _characterSelectedRotation = 170.0f;
    }

    [Serializable]
    public class Behavior
    {
        public string Name;
        public int Weight;
    }

    [Serializable]
    public class IdleBehavior : Behavior
    {
        /// <summary>
        /// Chosen by Weight together with the other entries. The timing and distance fields
        /// describe that choice.
        /// </summary>
        public IdleBehaviorChoices Behavior;
        public float IdleMinTime;
        public float IdleRandomTime;
        public float WalkMinDistance;
        public float WalkMaxDistance;
    }
}
