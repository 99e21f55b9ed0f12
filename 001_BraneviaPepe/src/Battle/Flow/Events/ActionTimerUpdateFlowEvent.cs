/*
 * Snapshots each character's action timer before and after a tick run, so listeners can animate
 * the bars over AnimationDuration.
 */
using System.Collections.Generic;
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Flow.Events
{
    public class ActionTimerUpdateFlowEvent : BasePrankFlowEvent
    {
        public readonly List<PrankCharacter> AllCharacters;
        public readonly List<float> FromValue;        
        public readonly List<float> ToValue;
        public readonly float AnimationDuration;
        
        public ActionTimerUpdateFlowEvent(IList<PrankCharacter> allCharacters, List<float> initialValue, float animationDuration)
        {
            AllCharacters = new List<PrankCharacter>(allCharacters);
            FromValue = new List<float>(initialValue);
            // Target values are read from the characters during construction, so the event must be
            // built after ticking finishes. Each list lines up by index with AllCharacters.
            ToValue = new List<float>(AllCharacters.Count);
            for(int i = 0; i < AllCharacters.Count; i++)
            {
                ToValue.Add(AllCharacters[i].ActionTimer);
            }
            AnimationDuration = animationDuration;
        }
    }
}
