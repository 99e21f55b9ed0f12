/*
 * Pairs an event name with its parameter dictionary; both are fixed at construction.
 */
using System.Collections.Generic;

namespace Cymetec.CymetecAnalytics
{
    /// <summary>One analytics event: its name and its parameters.</summary>
    public class EventPayload
    {
        public EventPayload(string eventName, Dictionary<string, object> parameters)
        {
            EventName = eventName;
            // The dictionary is kept by reference, so later changes by the caller show in the
            // payload.
            Parameters = parameters;
        }

        public string EventName { get; private set; }

        public Dictionary<string, object> Parameters { get; private set; }
    }
}
