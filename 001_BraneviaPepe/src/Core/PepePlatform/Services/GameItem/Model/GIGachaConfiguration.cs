/*
 * Turns gacha prioritization data into tagged groups of gacha references. The constructor creates
 * one GachaConfigurationGroup per reference group, sorts that group's references by weight and
 * adds each through AddGachaReference, which buckets them by their own tag. Callers then look up a
 * group by tag, or take the first one, and ask it for the items of a region tag. Copy replaces the
 * group dictionary's contents with another configuration's groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pepe.Client.Services.Transport.Data.Game.Config.Gacha;
using Pepe.Client.Services.Transport.Data.Prioritization;
using Pepe.Client.Services.Transport.Data.Reference.Prioritization;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    /// <summary>
    /// This class represents a configuration item for gachas.
    /// </summary>
    public class GachaConfigurationItem
    {
        public int Weight { get; set; }
        
        public long NextRotationTime { get; set; }
        
        public int CurrentPosition { get; set; }
        
        public List<string> GachaReferenceIds { get; set; }
    }
    
    /// <summary>
    /// This class holds a set of gacha regions for a specific group,
    /// in this class, gachas are organized so their key is the gacha region identification.
    /// </summary>
    public class GachaConfigurationGroup
    {
        /// <summary>
        /// Maps each reference tag to its items in the order they were added, which is ascending
        /// weight when GIGachaConfiguration fills it.
        /// </summary>
        public Dictionary<string, List<GachaConfigurationItem>> GachaReferences;
        
        public GachaConfigurationGroup(string groupTag, int weight)
        {
            Tag = groupTag;
            Weight = weight;
            GachaReferences = new Dictionary<string, List<GachaConfigurationItem>>();
        }

        public string Tag { get; private set; }
        
        public int Weight { get; private set; }

        /// <summary>
        /// Creates the tag's list on first use, then appends a new item built from the reference's
        /// position, identifiers, rotation time and weight.
        /// </summary>
        public void AddGachaReference(TPrioritizedModelReference modelRef)
        {
            if (!GachaReferences.ContainsKey(modelRef.Tag))
            {
                GachaReferences.Add(modelRef.Tag, new List<GachaConfigurationItem>());
            }

            GachaConfigurationItem gachaItem = new GachaConfigurationItem(){ CurrentPosition = modelRef.CurrentPosition, 
                GachaReferenceIds = modelRef.ModelReferenceIdentifier, NextRotationTime = modelRef.NextRotationTime, 
                Weight = modelRef.Weight };
                
            if (!GachaReferences[modelRef.Tag].Contains(gachaItem))
            {
                GachaReferences[modelRef.Tag].Add(gachaItem);
            }
        }
        
        /// <summary>
        /// This method returns the list of gachas for a specific gacha key identification.
        /// </summary>
        public List<GachaConfigurationItem> GetGachasForTag(string tag)
        {
            // Returns the stored list itself, or null for an unknown tag, so callers must check
            // for null.
            return !GachaReferences.ContainsKey(tag) ? null : GachaReferences[tag];
        }
    }
    
    /// <summary>
    /// This class represents the Gacha configuration model holding the region
    /// groups and regions.
    /// </summary>
    [Serializable]
    public class GIGachaConfiguration : GIConfig
    {
        /// <summary>
        /// Keyed by group tag; a repeated tag in the source data makes the constructor throw from
        /// Dictionary.Add.
        /// </summary>
        private readonly Dictionary<string,GachaConfigurationGroup> _gachaConfigurationGroups;

        public GIGachaConfiguration(TGachaPrioritization gachaPrioritizationData)
            : base(gachaPrioritizationData.Id, gachaPrioritizationData.Name)
        {
            Id = gachaPrioritizationData.Id;
            _gachaConfigurationGroups = new Dictionary<string, GachaConfigurationGroup>();

            // Search for the gachas appearing on the rotation
            if (gachaPrioritizationData.GachaReferenceGroupList != null)
            {
                foreach (var structure in gachaPrioritizationData.GachaReferenceGroupList)
                {
                    GachaConfigurationGroup gachaGroup = new GachaConfigurationGroup(structure.Tag, structure.Weight);
                    if (structure.PrioritizedModelReferences != null)
                    {
                        // OrderBy is a stable ascending sort, and its result replaces the list on
                        // the source structure, so the input data is reordered too; weights 5, 1,
                        // 3 become 1, 3, 5.
                        structure.PrioritizedModelReferences = structure.PrioritizedModelReferences.OrderBy(i => i.Weight).ToList();
                        
                        for (int j = 0; j < structure.PrioritizedModelReferences.Count; j++)
                        {
                            gachaGroup.AddGachaReference(structure.PrioritizedModelReferences[j]);
                        }
                    }

                    _gachaConfigurationGroups.Add(structure.Tag, gachaGroup);
                }
            }
        }

        public override GameItemType Type
        {
            get { return GameItemType.GachaConfiguration; }
        }
        
        public GachaConfigurationGroup GetGachaConfigurationGroupForTag(string tag)
        {
            // Returns null for an unknown tag, matching GetGachasForTag.
            return !_gachaConfigurationGroups.ContainsKey(tag) ? null : _gachaConfigurationGroups[tag];
        }

        /// <summary>
        /// The groups are refilled in place from the newer item.
        /// </summary>
        public override void Copy(GIModel newItem)
        {
            var item = newItem as GIGachaConfiguration;
            if (item == null)
            {
                return;
            }

            // The incoming groups are added as the same objects, not copies, so both
            // configurations share them afterwards; a null or differently typed item leaves this
            // one unchanged.
            _gachaConfigurationGroups.Clear();
            foreach (var group in item._gachaConfigurationGroups)
            {
                _gachaConfigurationGroups.Add(group.Key, group.Value);
            }
        }

        public GachaConfigurationGroup GetDefaultGachaConfigurationGroup()
        {
            // First throws InvalidOperationException when no groups were loaded, for example when
            // the source group list was null.
            return _gachaConfigurationGroups.First().Value;
        }
    }
}
