/*
 * A Behavior subtype that adds one chosen encounter behavior value.
 */
using System;

namespace Branevia.Pepe.Common.CharacterBuild.Data
{
    [Serializable]
    public class EncounterBehaviors : Behavior
    {
        public CharacterEncounterBehaviorChoices Behavior;
    }
}
