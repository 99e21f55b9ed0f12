/*
 * Builds a client group from a transport group. The group's own fields are copied or converted
 * with the PrioritizedModelReference enum mappers. Each child record becomes a
 * PrioritizedModelReference indexed by its Tag, and every child resolves its model ids against the
 * same model list passed in.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.PrioritizedModelReference
{
    [Serializable]
    public class PrioritizedModelReferenceGroup 
    {
        public string Tag;
        public short Weight;
        public int LevelRequirement;
        public string Description;
        public Dictionary<EAssetType, string> AssetsMap;
        public EPrioritizedElementVisibility ElementVisibility;
        public EPrioritizedElementDescriptionType DescriptionType;
        public Dictionary<string,PrioritizedModelReference> PrioritizedModelReferences;

        public PrioritizedModelReferenceGroup(global::Pepe.Client.Services.Transport.Data.Prioritization.TPrioritizedModelReferenceGroup referenceGroup, List<GIModel> models)
        {
            this.Weight = referenceGroup.Weight;
            this.Description = referenceGroup.Description;
            this.LevelRequirement = referenceGroup.LevelRequirement;
            this.Tag = referenceGroup.Tag;
            this.AssetsMap = GameItemUtilities.CreateAssetMap(referenceGroup.AssetsMap);
            this.DescriptionType = PrioritizedModelReference.GetDescriptionType(referenceGroup.DescriptionType);
            this.ElementVisibility = PrioritizedModelReference.GetVisibility(referenceGroup.ElementVisibility);
            // Children are added in transport list order, and that order decides which duplicate
            // survives.
            this.PrioritizedModelReferences = new Dictionary<string, PrioritizedModelReference>();
            
            for (int i = 0; i < referenceGroup.PrioritizedModelReferences.Count; i++)
            {
                PrioritizedModelReference item = new PrioritizedModelReference(referenceGroup.PrioritizedModelReferences[i], models);
                
                // Tags must be unique within a group: the first reference with a tag wins, and
                // later ones are logged and dropped. For tags "a", "b", "a" the dictionary holds
                // two entries and one error is logged.
                if (this.PrioritizedModelReferences.ContainsKey(item.Tag))
                {
                    Debug.LogError("Duplicated gacha tag: " + item.Tag);
                }
                else
                {
                    this.PrioritizedModelReferences.Add(item.Tag, item);    
                }
            }
        }
    }
}
