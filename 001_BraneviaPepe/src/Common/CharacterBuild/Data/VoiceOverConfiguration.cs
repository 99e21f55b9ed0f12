/*
 * Maps voice-over event names to an audio name, fallback audio names and a play chance, stored in
 * a ScriptableObject array.
 */
using System;
using UnityEngine;

namespace Branevia.Pepe.Common.CharacterBuild.Data
{
    public class VoiceOverConfiguration : ScriptableObject
    {
        public VoiceOverEvent[] VoiceOverEvents = Array.Empty<VoiceOverEvent>();

        /// <summary>
        /// Linear scan with ordinal, case-sensitive string equality. Returns the first matching
        /// event, or null if none matches.
        /// </summary>
        public VoiceOverEvent GetEvent(string eventName)
        {
            for (var i = 0; i < VoiceOverEvents.Length; i++)
            {
                var evt = VoiceOverEvents[i];

                if (evt.EventName == eventName)
                {
                    return evt;
                }
            }

            return null;
        }
    }

    [Serializable]
    public class VoiceOverEvent
    {
        public string EventName;
        public string AudioName;
        public string[] AudioFallbacks = Array.Empty<string>();

        [Range(0.0f, 1.0f)]
        public float Chance = 1.0f;
    }
}
