/*
 * Scriptable asset mapping character archetypes to icon names, filled in the inspector and read
 * through GetIcon.
 */
using System;
using System.Collections.Generic;

using Branevia.Pepe.Battle.Model;

using JetBrains.Annotations;

using UnityEngine;

namespace Branevia.Pepe.Business.UI.NewPrank
{
  [CreateAssetMenu(fileName = "ArchetypeIconSetup")]
  public class ArchetypeIconSetup : ScriptableObject
  {
    [Serializable]
    public class TagIconPair
    {
      public ECharacterArchetype Archetype;
      public string Icon;
    }

    [SerializeField, UsedImplicitly] private List<TagIconPair> _archetypeIconMap;

    public string GetIcon(ECharacterArchetype archetype)
    {
      // Linear scan; the first entry for an archetype wins, and null is returned when none
      // matches.
      for ( int i = 0; i < _archetypeIconMap.Count; i++ )
      {
        if ( _archetypeIconMap[i].Archetype == archetype )
        {
          return _archetypeIconMap[i].Icon;
        }
      }
      return null;
    }
  }
}
