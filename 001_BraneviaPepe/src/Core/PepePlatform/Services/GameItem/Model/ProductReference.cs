/*
 * Converts a prioritized model reference from the transport layer into a client-side store model.
 * The constructor copies each field once and takes only the first model reference identifier. It
 * builds the asset map through GameItemUtilities and turns the transport enums into client enums
 * with the two private mappers. Each mapper falls back to a default for values it does not list.
 * Properties stay settable after construction.
 */
using System.Collections.Generic;
using System.Linq;
using Pepe.Client.Services.Transport.Data.Game.Item.Store.Product;
using Pepe.Client.Services.Transport.Data.Prioritization;
using Pepe.Client.Services.Transport.Data.Reference.Prioritization;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    public class ProductReference : AssetMapHolder.IAssetMapHolder
    {
        public ProductReference(TPrioritizedModelReference modelReference)
        {
            // First throws InvalidOperationException on an empty identifier sequence, and any
            // identifiers after the first are ignored.
            ModelReferenceId = modelReference.ModelReferenceIdentifier.First();
            Tag = modelReference.Tag;
            DescriptionType = GetDescriptionType(modelReference.DescriptionType);
            Description = modelReference.Description;
            AssetsMap = GameItemUtilities.CreateAssetMap(modelReference.AssetsMap);
            Weight = modelReference.Weight;
            Visibility = GetVisibility(modelReference.ElementVisibility);
            LevelRequirement = modelReference.LevelRequirement;
        }

        public string ModelReferenceId { get; set; }

        public string Tag { get; set; }

        /// <summary>
        /// The tag names the reference's assets, as the store looks them up.
        /// </summary>
        public string ItemName { get { return Tag; } }

        public EPrioritizedElementDescriptionType DescriptionType { get; set; }

        public string Description { get; set; }

        public Dictionary<EAssetType, string> AssetsMap { get; set; }

        public int Weight { get; set; }

        public int LevelRequirement { get; set; }

        public EPrioritizedElementVisibility Visibility { get; set; }

        /// <summary>
        /// Values outside the three listed keep the Available default.
        /// </summary>
        private EPrioritizedElementVisibility GetVisibility(TEPrioritizedElementVisibility visibility)
        {
            EPrioritizedElementVisibility currentVisibility = EPrioritizedElementVisibility.Available;

            switch (visibility)
            {
                case TEPrioritizedElementVisibility.AVAILABLE:
                    currentVisibility = EPrioritizedElementVisibility.Available;
                    break;
                case TEPrioritizedElementVisibility.BLOCKED:
                    currentVisibility = EPrioritizedElementVisibility.Blocked;
                    break;
                case TEPrioritizedElementVisibility.UNAVAILABLE:
                    currentVisibility = EPrioritizedElementVisibility.Unavailable;
                    break;
            }
            return currentVisibility;
        }

        /// <summary>
        /// Only CURRENCY and TEXT are listed, so any other value yields Currency.
        /// </summary>
        private EPrioritizedElementDescriptionType GetDescriptionType(TEPrioritizedElementDescriptionType descriptionType)
        {
            EPrioritizedElementDescriptionType currentDescriptionType = EPrioritizedElementDescriptionType.Currency;

            switch (descriptionType)
            {
                case TEPrioritizedElementDescriptionType.CURRENCY:
                    currentDescriptionType = EPrioritizedElementDescriptionType.Currency;
                    break;

                case TEPrioritizedElementDescriptionType.TEXT:
                    currentDescriptionType = EPrioritizedElementDescriptionType.Text;
                    break;
            }
            return currentDescriptionType;
        }
    }
}
