/*
 * Converts one prioritized model reference from the transport layer into a client-side value. The
 * value holds the reference's target id, tag, description, assets, level requirement and weight,
 * each with a private setter so that only the constructor assigns it.
 */
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Pepe.Client.Services.Transport.Data.Prioritization;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes
{
    public class GIReference 
    {
        public GIReference(TSinglePrioritizedModelReference reference)
        {
            ModelReferenceId = reference.ModelReference;
            Tag = reference.Tag;
            DescriptionType = GetDescriptionType(reference.DescriptionType);
            Description = reference.Description;
            AssetsMap = GameItemUtilities.CreateAssetMap(reference.AssetsMap);
            LevelRequirement = reference.LevelRequirement;
            Weight = reference.Weight;
        }

        public string ModelReferenceId { get; private set; }
        public string Tag { get; private set; }
        public EPrioritizedElementDescriptionType DescriptionType { get; private set; }
        public string Description { get; private set; }
        public Dictionary<EAssetType, string> AssetsMap { get; private set; }
        public int LevelRequirement { get; private set; }
        /// <summary>
        /// The weight is stored as given; nothing here sorts or compares references by it.
        /// </summary>
        public int Weight { get; private set; }

        /// <summary>
        /// Only TEXT maps to Text; every other source value falls to Currency.
        /// </summary>
        private EPrioritizedElementDescriptionType GetDescriptionType(TEPrioritizedElementDescriptionType descriptionType)
        {
            switch (descriptionType)
            {
                case TEPrioritizedElementDescriptionType.TEXT:
                    return EPrioritizedElementDescriptionType.Text;
                default:
                    return EPrioritizedElementDescriptionType.Currency;
                    
            }
        }
    }
}
