/*
 * Converts a transport prioritized reference into a client model. Scalar fields are copied,
 * transport enums are mapped to client enums, and each referenced model id is resolved against the
 * supplied model list. The static enum mappers are public, so PrioritizedModelReferenceGroup
 * converts its own fields the same way. GIModelReference pairs each requested id with the model
 * found for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.AssetMapHolder;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.PrioritizedModelReference
{
	[Serializable]
	public class PrioritizedModelReference : IAssetMapHolder, ILocalizableItem
	{
		public string Tag;
		public short Weight;
		public int LevelRequirement;
		public string Description;
		public Dictionary<int, int> LevelCurve;
		public EPrioritizedElementVisibility ElementVisibility;
		public EPrioritizedElementDescriptionType DescriptionType;
		public List<GIModelReference> ModelReferences;
		public long NextRotationTime;
		public short CurrentPosition;

		private readonly Dictionary<string, string> _localizationMap;

		public PrioritizedModelReference(global::Pepe.Client.Services.Transport.Data.Prioritization.TPrioritizedModelReference reference, List<GIModel> models)
		{
			this.Weight = reference.Weight;
			this.Description = reference.Description;
			this.AssetsMap = GameItemUtilities.CreateAssetMap(reference.AssetsMap);
			this.CurrentPosition = reference.CurrentPosition;
			this.DescriptionType = PrioritizedModelReference.GetDescriptionType(reference.DescriptionType);
			this.ElementVisibility = PrioritizedModelReference.GetVisibility(reference.ElementVisibility);
			this.LevelRequirement = reference.LevelRequirement;
			this.Tag = reference.Tag;
			this.NextRotationTime = reference.NextRotationTime;
			// Ids keep their transport order, and duplicates are kept. models.Find returns null
			// when no model has the id, so Model can be null while ModelId is set. Each lookup
			// scans the whole list, so 4 ids against 50 models cost up to 200 comparisons.
			this.ModelReferences = reference.ModelReferenceIdentifier.Select(i => new GIModelReference(i, models.Find(j => j.Id == i))).ToList();
			_localizationMap = reference.LocalizationKeysMap;
		}

		/// <summary>
		/// ItemName reports Tag, which is also the key PrioritizedModelReferenceGroup uses to index
		/// this reference.
		/// </summary>
		public string ItemName { get { return this.Tag; } }
		public Dictionary<EAssetType, string> AssetsMap { get; private set; }

		public static EPrioritizedElementVisibility GetVisibility(global::Pepe.Client.Services.Transport.Data.Prioritization.TEPrioritizedElementVisibility visibility)
        {
            // Starts as Available, so any transport value not listed in the switch also maps to
            // Available.
            EPrioritizedElementVisibility visibilityType = EPrioritizedElementVisibility.Available;
            switch (visibility)
            {
                case global::Pepe.Client.Services.Transport.Data.Prioritization.TEPrioritizedElementVisibility.Available:
                    visibilityType = EPrioritizedElementVisibility.Available;
                    break;
                case global::Pepe.Client.Services.Transport.Data.Prioritization.TEPrioritizedElementVisibility.Blocked:
                    visibilityType = EPrioritizedElementVisibility.Blocked;
                    break;
                case global::Pepe.Client.Services.Transport.Data.Prioritization.TEPrioritizedElementVisibility.Unavailable:
                    visibilityType = EPrioritizedElementVisibility.Unavailable;
                    break;
            }
            return visibilityType;
        }

        public static EPrioritizedElementDescriptionType GetDescriptionType(global::Pepe.Client.Services.Transport.Data.Prioritization.TEPrioritizedElementDescriptionType descriptionType)
        {
            // Starts as Currency, so every transport value other than Text maps to Currency.
            EPrioritizedElementDescriptionType descriptionTypeType = EPrioritizedElementDescriptionType.Currency;
            switch (descriptionType)
            {
                case global::Pepe.Client.Services.Transport.Data.Prioritization.TEPrioritizedElementDescriptionType.Currency:
                    descriptionTypeType = EPrioritizedElementDescriptionType.Currency;
                    break;
                case global::Pepe.Client.Services.Transport.Data.Prioritization.TEPrioritizedElementDescriptionType.Text:
                    descriptionTypeType = EPrioritizedElementDescriptionType.Text;
                    break;
            }
            return descriptionTypeType;
        }

        /// <summary>
        /// Returns string.Empty when the transport record had no map, but null when the map exists
        /// and lacks keyType.
        /// </summary>
        public string GetLocalizationKey(string keyType)
        {
            if (_localizationMap == null)
            {
                return string.Empty;
            }

            string value;

            _localizationMap.TryGetValue(keyType, out value);

            return value;
        }
    }

    /// <summary>
    /// ModelId is kept separately because Model is null when the id matched nothing in the model
    /// list.
    /// </summary>
    public class GIModelReference
    {
        public string ModelId;
        public GIModel Model;

        public GIModelReference(string id, GIModel model)
        {
            this.ModelId = id;
            this.Model = model;
        }
    }
}
