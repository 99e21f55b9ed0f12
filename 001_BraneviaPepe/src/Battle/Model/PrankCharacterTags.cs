/*
 * Tracks a character's tags as case-insensitive keys, each with a count and an age stamp. Adding a
 * tag again raises its count, removing lowers it and drops the entry at zero, and PurgeTag drops
 * it at once whatever its count. Each add takes the next value of a shared age counter, so a tag's
 * age shows how recently it was added compared with other tags.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Branevia.Pepe.Battle.Model {
  public class PrankCharacterTags {
    private readonly Dictionary<string, TagInfo> _currentTags;
    /// <summary>
    /// Next age stamp to hand out; it only grows, and the copy constructor carries it over so a
    /// clone keeps numbering where the source left off.
    /// </summary>
    private int _tagAge;

    public PrankCharacterTags() {
      _currentTags = new Dictionary<string, TagInfo>(StringComparer.OrdinalIgnoreCase);
      _tagAge = 0;
    }

    public PrankCharacterTags(IEnumerable<string> initialTags)
      : this() {
      if (initialTags != null) {
        AddTag(initialTags);
      }
    }

    public PrankCharacterTags(params string[] initialTags)
      : this() {
      AddTag(initialTags);
    }

    /// <summary>
    /// The copy has its own dictionary and its own TagInfo entries, so adding or removing tags on
    /// the clone leaves this one unchanged.
    /// </summary>
    private PrankCharacterTags(PrankCharacterTags other) {
      _currentTags = new Dictionary<string, TagInfo>(StringComparer.OrdinalIgnoreCase);
      foreach (KeyValuePair<string, TagInfo> otherTagPair in other._currentTags) {
        _currentTags.Add(otherTagPair.Key, new TagInfo { Count = otherTagPair.Value.Count, Age = otherTagPair.Value.Age });
      }
      _tagAge = other._tagAge;
    }

    public PrankCharacterTags Clone() {
      return new PrankCharacterTags(this);
    }

    public bool HasTag(string tag) {
      return _currentTags.ContainsKey(tag);
    }

    /// <summary>
    /// True for an empty sequence, since All has nothing to fail on.
    /// </summary>
    public bool HasTag(IEnumerable<string> tags) {
      return System.Linq.Enumerable.All(tags, HasTag);
    }

    public bool HasAnyTag(IEnumerable<string> tags) {
      return System.Linq.Enumerable.Any(tags, HasTag);
    }

    /// <summary>
    /// Example: adding "a", "b", then "A" leaves "a" with count 2 and age 2 and "b" with count 1
    /// and age 1; the key text stays as first added.
    /// </summary>
    public void AddTag(string tag) {
      if (!_currentTags.TryGetValue(tag, out TagInfo tagInfo)) {
        tagInfo = new TagInfo();
        _currentTags.Add(tag, tagInfo);
      }
      tagInfo.Count++;
      tagInfo.Age = _tagAge++;
    }

    public void AddTag(IEnumerable<string> tags) {
      foreach (string tag in tags) {
        AddTag(tag);
      }
    }

    public void AddTag(params string[] tags) {
      for (int i = 0; i < tags.Length; i++) {
        AddTag(tags[i]);
      }
    }

    /// <summary>
    /// A missing tag is ignored, so extra removals never push a count below zero or create entries.
    /// </summary>
    public void RemoveTag(string tag) {
      if (!_currentTags.TryGetValue(tag, out TagInfo tagInfo)) {
        return;
      }

      _currentTags[tag].Count--;
      if (_currentTags[tag].Count <= 0) {
        PurgeTag(tag);
      }
    }

    public void RemoveTag(IEnumerable<string> tags) {
      foreach (string tag in tags) {
        RemoveTag(tag);
      }
    }

    public void RemoveTag(params string[] tags) {
      for (int i = 0; i < tags.Length; i++) {
        RemoveTag(tags[i]);
      }
    }

    public void PurgeTag(string tag) {
      _currentTags.Remove(tag);
    }

    public int GetTagCount(string tag) {
      if (!_currentTags.TryGetValue(tag, out TagInfo tagInfo)) {
        return 0;
      }
      return tagInfo.Count;
    }

    /// <summary>
    /// Returns -1 when the tag is absent, a value no present tag can have because stamps start at
    /// 0.
    /// </summary>
    public int GetTagAge(string tag) {
      if (!_currentTags.TryGetValue(tag, out TagInfo tagInfo)) {
        return -1;
      }
      return tagInfo.Age;
    }

    public override string ToString() {
      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.AppendLine(" - <b>Tags</b>:");
      foreach (KeyValuePair<string, TagInfo> currentTagPair in _currentTags) {
        stringBuilder.Append("  * ").Append(currentTagPair.Key).Append(": ").AppendLine(string.Empty + currentTagPair.Value);
      }

      return stringBuilder.ToString();
    }

    private class TagInfo {
      public int Count;
      public int Age;

      public override string ToString() {
        return $"{Count} - Age: {Age}";
      }
    }
  }
}
