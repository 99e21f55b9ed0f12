/*
 * Groups events sent together with a device token, session, sequence and build type, and
 * serializes them through MsgPackSerializer. RemoveDuplicates shrinks the batch in place: a later
 * event that repeats an earlier one is marked by index, and its shared parameter values are
 * stripped. Serialize works on a deep clone. Matches, ToDictionary, ToString and Dump support
 * comparison, conversion and logging.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using Cymetec.Platform.MessagePack;

namespace Cymetec {
  public class EventBatch {

    private const string EVENT_SOURCE_NAME = "client";

    public EventBatch() {
      Events = new List<Event>();
    }

    [MessagePackMember(0)]
    public string DeviceToken { get; set; }

    [MessagePackMember(1)]
    public string Session { get; set; }

    [MessagePackMember(2)]
    public int Sequence { get; set; }

    [MessagePackMember(3)]
    public int BuildType { get; set; }

    [MessagePackMember(4)]
    public List<Event> Events { get; set; }

    /// <summary>
    /// The getter always returns the constant and the setter ignores its value, so cloned or
    /// deserialized batches always read "client".
    /// </summary>
    [MessagePackMember(5)]
    public string EventSource { get { return EVENT_SOURCE_NAME; } set { } }

    public EventBatch Clone() {
      EventBatch batch = new EventBatch();

      batch.DeviceToken = DeviceToken;
      batch.Session = Session;
      batch.Sequence = Sequence;
      batch.BuildType = BuildType;
      batch.EventSource = EventSource;

      // Each event is cloned, so changing the copy's events or their parameter keys leaves this
      // batch untouched.
      if (Events != null) {
        batch.Events = new List<Event>(Events.Count);
        for (int i = 0; i < Events.Count; i++) {
          batch.Events.Add(Events[i].Clone());
        }
      }

      return batch;
    }

    public Dictionary<string, object> ToDictionary() {
      Dictionary<string, object> dictionary = new Dictionary<string,object>();
      dictionary["deviceToken"] = DeviceToken;
      dictionary["session"] = Session;
      dictionary["sequence"] = Sequence;
      dictionary["buildType"] = BuildType;
      dictionary["eventSource"] = EventSource;

      // The "events" key is always present; it holds an empty list when Events is null.
      List<Dictionary<string, object>> eventList = new List<Dictionary<string,object>>();
      dictionary["events"] = eventList;
      if (Events != null) {
        foreach (Event evt in Events) {
          eventList.Add(evt.ToDictionary());
        }
      }
      
      return dictionary;
    }

    public void RemoveDuplicates() {
      // logic: find unique (name+event type combo) events from the back moving forward. For each unique event find its
      // dupes prior to it in the list. When found, mark the one in the list with its iteration# and remove the dupe. 
      if (Events != null) {
        // Going from back to front means every earlier event j is still unmodified when event i is
        // compared with it. Event 0 is never marked. A match needs the same Name and EventType,
        // and either both parameter sets null or every key of j present in i. Example: [A{x:1}, B,
        // A{x:1,y:2}] gives event 2 DupeIndex 0 and Name null, and removes x, leaving {y:2}.
        for (int i = Events.Count - 1; i > 0; i--) {
          Event currentEvent = Events[i];
          for (int j = 0; j < i; j++) {
            Event checkEvent = Events[j];
            if (checkEvent.Name == currentEvent.Name && checkEvent.EventType == currentEvent.EventType) {
              // found a dupe
              bool matchingParameters = true;

              // parameter null value cases
              if (checkEvent.Parameters == null && currentEvent.Parameters != null) {
                matchingParameters = false;
              } else if (checkEvent.Parameters != null && currentEvent.Parameters == null) {
                matchingParameters = false;
              }
              
              if (checkEvent.Parameters != null && currentEvent.Parameters != null) {
                foreach (string key in checkEvent.Parameters.Keys) {
                  if (!currentEvent.Parameters.ContainsKey(key)) {
                    matchingParameters = false;
                    break;
                  }
                }
              }
              
              if (matchingParameters) {
                currentEvent.DupeIndex = j;
                // Once Name is null, later j values no longer match by name, so DupeIndex keeps
                // the lowest matching j.
                currentEvent.Name = null;

                // attempt to clean up the dupe's data
                // remove duplicated parameters
                if (checkEvent.Parameters != null) {
                  foreach (KeyValuePair<string, object> jParam in checkEvent.Parameters) {
                    object myValue = null;
                    if (currentEvent.Parameters.TryGetValue(jParam.Key, out myValue)) {
                      // found a duplicate parameter
                      bool valuesEqual = true;
                      if (jParam.Value == null && myValue == null) {
                        valuesEqual = true;
                      } else if (jParam.Value == null && myValue != null) {
                        valuesEqual = false;
                      } else if (jParam.Value != null && myValue == null) {
                        valuesEqual = false;
                      } else if (!jParam.Value.Equals(myValue)) {
                        valuesEqual = false;
                      }

                      if (valuesEqual) {
                        currentEvent.Parameters.Remove(jParam.Key);
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
    }

    public override string ToString() {
      return string.Format(CultureInfo.InvariantCulture,
                           "[EventBatch: DeviceToken={0}, Session={1}, Sequence={2}, BuildType={3}, Events.Count={4}]",
                           DeviceToken, Session, Sequence, BuildType, Events.Count);
    }

    public string Dump(){
      string dump = ToString()+"\n";
      foreach (Event evt in Events) {
        dump += "\t"+evt.Dump()+"\n";
      }
      return dump;
    }

    /// <summary>
    /// Needs equal event counts, then compares events pairwise in list order with Event.Matches,
    /// stopping at the first mismatch.
    /// </summary>
    public bool Matches(EventBatch other) {
      bool match = DeviceToken == other.DeviceToken
        && Session == other.Session
        && Sequence == other.Sequence
        && BuildType == other.BuildType
        && EventSource == other.EventSource
        && Events.Count == other.Events.Count;
      
      if (!match) {
        UnityEngine.Debug.Log("EventBatch props don't match");
      }
      if (match) {
        for (int i = 0; i < Events.Count; i++) {
          if (!Events[i].Matches(other.Events[i])) {
            match = false;
            break;
          }
        }
      }

      return match;
    }

    public byte[] Serialize() {
      // MsgPackSerializer is given a deep copy, so the bytes reflect the batch as it was at this
      // call.
      byte[] serialized = MsgPackSerializer.SerializeObject(Clone());
      return serialized;
    }
  }
}
