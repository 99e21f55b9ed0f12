/*
 * Holds one analytics event: time, priority, type, name, duplicate index and a parameter
 * dictionary, tagged as MessagePack members 0 to 5. It can produce a dictionary form, a copy with
 * its own parameter dictionary, a field-by-field comparison and text dumps for logging.
 * EventBatch.RemoveDuplicates rewrites DupeIndex and Name to mark an event that repeats an earlier
 * one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Cymetec.Platform.MessagePack;

namespace Cymetec {
  public class Event {

    public Event() {
      // -1 means the event repeats no earlier one. RemoveDuplicates replaces it with the index of
      // the earlier matching event.
      DupeIndex = -1;
    }

    public Dictionary<string, object> ToDictionary() {
      return new Dictionary<string, object> {
        { "time", Time },
        { "priority", Priority },
        { "eventType", EventType },
        { "name", Name },
        { "duplicateIndex", DupeIndex },
        { "properties", Parameters }
      };
    }

    [MessagePackMember(0)]
    public Int64 Time { get; set; }

    [MessagePackMember(1)]
    public int Priority { get; set; }

    [MessagePackMember(2)]
    public int EventType { get; set; }

    [MessagePackMember(3)]
    public string Name { get; set; }

    [MessagePackMember(4)]
    public int DupeIndex { get; set; }

    [MessagePackMember(5)]
    public Dictionary<string, object> Parameters { get; set; }

    /// <summary>
    /// The clone gets a new Parameters dictionary, so adding or removing keys on it leaves the
    /// original alone. The values themselves are the same objects in both.
    /// </summary>
    public Event Clone() {
      Event evt = new Event();

      evt.Time = Time;
      evt.Priority = Priority;
      evt.EventType = EventType;
      evt.Name = Name;
      evt.DupeIndex = DupeIndex;

      if (Parameters != null) {
        evt.Parameters = new Dictionary<string,object>(Parameters.Count);
        foreach (KeyValuePair<string, object> kvp in Parameters) {
          evt.Parameters[kvp.Key] = kvp.Value;
        }
      }

      return evt;
    }

    /// <summary>
    /// Compares the scalar fields and checks that both events have Parameters or neither does. Then
    /// each key of this event is looked up in other, so keys found only in other do not change the
    /// result.
    /// </summary>
    public bool Matches(Event other) {
      bool comparison = Time == other.Time
        && Priority == other.Priority
        && EventType == other.EventType
        && Name == other.Name
        && DupeIndex == other.DupeIndex
        && (
          (Parameters == null && other.Parameters == null) ||
          (Parameters != null && other.Parameters != null)
        );
      
      if (!comparison) {
        UnityEngine.Debug.Log("Event props don't match");
      }
      if (comparison && Parameters != null) {
        foreach (KeyValuePair<string, object> kvp in Parameters) {
          if (!other.Parameters.ContainsKey(kvp.Key)) {
            UnityEngine.Debug.Log("Only one event has the parameter " + kvp.Key + " but other doesn't");
            comparison = false;
            break;
          }
          
          // On object, != compares references, so equal boxed numbers still reach this branch and
          // are rechecked by value.
          if (kvp.Value != other.Parameters[kvp.Key]) {

            // Typing is tricky when the value is an arbitrary object and the type cast is lost.
            // ie. in some cases value will be int and in others ulong for the same value. 
            // We just do a direct value comparison and if they don't match, we do a comparison by 
            // converting the value to the type of the other object.
            object otherValue = other.Parameters[kvp.Key];
            if (kvp.Value != null && otherValue != null) {
              // For example, if this value is int 5 and the other is ulong 5, the ulong is
              // converted to int and Equals returns true. Convert.ChangeType throws if the value
              // cannot be converted to that type.
              object convertedOtherValue = System.Convert.ChangeType(otherValue, kvp.Value.GetType());
              comparison = kvp.Value.Equals(convertedOtherValue);
            } else {
              comparison = kvp.Value == otherValue;
            }

            if (!comparison) {
              UnityEngine.Debug.Log("Event parameter " + kvp.Key + "=[" + kvp.Value + "] doesn't match [" + other.Parameters[kvp.Key]+"]");
              break;
            }
          }
        }
      }

      return comparison;
    }

    public override string ToString() {
      return string.Format(CultureInfo.InvariantCulture,
        "[Event: Time={0}, Priority={1}, EventType={2}, Name={3}, DupeIndex={4}, Parameters={5}]",
        Time, Priority, EventType, Name, DupeIndex, Parameters);
    }

    /// <summary>
    /// ToString shows only the dictionary's type name for Parameters, so Dump adds one tab-indented
    /// key=value line for each parameter.
    /// </summary>
    public string Dump() {
      string dump = ToString()+"\n";
      if (Parameters != null) {
        foreach (KeyValuePair<string, object> kvp in Parameters) {
          dump += "\t"+kvp.Key+"="+kvp.Value+"\n";
        }
      }
      return dump;
    }
  }
}
