/*
 * Builds store configuration items from transport store data. The constructor converts the
 * prioritized reference groups into GIItemReferenceGroup lists through the two ToModel overloads,
 * builds the asset map and translates the store identifier with GetStoreType. Copy later moves a
 * newer store's settings and groups onto this instance while leaving its id and name as they were.
 */
using System.Collections.Generic;
using Pepe.Client.Services.Transport.Data.Game.Item.Store;
using Pepe.Client.Services.Transport.Data.Prioritization;
using Pepe.Client.Services.Transport.Data.Reference.Prioritization;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    public class GIItemReferenceGroup
    {
        /// <summary>
        /// Keeps the given list as passed; no copy or null check is made.
        /// </summary>
        public GIItemReferenceGroup(string tag, List<ProductReference> itemReferences)
        {
            Tag = tag;
            ItemReferences = itemReferences;
        }

        public string Tag { get; private set; }

        public List<ProductReference> ItemReferences { get; private set; }
    }

    
    public class GIStoreEntity : GIConfig
    {
        public GIStoreEntity(TStore store)
            : base(store.Id, store.Name)
        {
            Id = store.Id;
            Name = store.Name;
            // A null group list in the transport data leaves ProductReferenceGroups null, so
            // readers must check it.
            ProductReferenceGroups = ToModel(store.ProductReferenceGroupList);
            Priority = store.Priority;
            AssetsMap = GameItemUtilities.CreateAssetMap(store.AssetsMap);
            StoreIdentifier = GetStoreType(store.StoreIdentifier);
            Version = store.Version;
        }

        public int Priority { get; set; }
        
        public Dictionary<EAssetType, string> AssetsMap;

        public EStoreIdentifier StoreIdentifier { get; set; }

        public int Version { get; set; }

        public override GameItemType Type
        {
            get { return GameItemType.Store; }
        }

        public List<GIItemReferenceGroup> ProductReferenceGroups { get; private set; }

        /// <summary>
        /// Takes the newer store's settings and product groups.
        /// </summary>
        public override void Copy(GIModel newItem)
        {
            var item = newItem as GIStoreEntity;
            if (item == null)
            {
                return;
            }

            // Reference-type fields are assigned, not cloned, so this store shares its asset map
            // and group list with newItem afterwards; a null or non-store item is ignored.
            Priority = item.Priority;
            AssetsMap = item.AssetsMap;
            StoreIdentifier = item.StoreIdentifier;
            Version = item.Version;
            ProductReferenceGroups = item.ProductReferenceGroups;
        }

        private List<GIItemReferenceGroup> ToModel(List<TPrioritizedModelReferenceGroup> modelGroups)
        {
            if (modelGroups == null)
            {
                return null;
            }
            // Converts the groups one by one, keeping their source order.
            var productReferenceGroups = new List<GIItemReferenceGroup>();
            foreach (TPrioritizedModelReferenceGroup modelGroup in modelGroups)
            {
                productReferenceGroups.Add(ToModel(modelGroup));
            }

            return productReferenceGroups;
        }

        private GIItemReferenceGroup ToModel(TPrioritizedModelReferenceGroup referenceGroup)
        {
            var productReferences = new List<ProductReference>();
            // Expects each group's PrioritizedModelReferences to be non-null, since foreach over
            // null throws NullReferenceException; each reference becomes one ProductReference in
            // the same order.
            foreach (TPrioritizedModelReference modelReference in referenceGroup.PrioritizedModelReferences)
            {
                productReferences.Add(new ProductReference(modelReference));
            }

            return new GIItemReferenceGroup(referenceGroup.Tag, productReferences);
        }

        public EStoreIdentifier GetStoreType(TEStoreIdentifier identifier)
        {
            // Starts at None, so any transport identifier without a case below maps to None
            // instead of throwing.
            var storeIdentifier = EStoreIdentifier.None;
            switch (identifier)
            {
                case TEStoreIdentifier.EnergyRefill:
                    storeIdentifier = EStoreIdentifier.Buildings;
                    break;
                case TEStoreIdentifier.Crates:
                    storeIdentifier = EStoreIdentifier.Crates;
                    break;
                case TEStoreIdentifier.Gems:
                    storeIdentifier = EStoreIdentifier.Gems;
                    break;
                case TEStoreIdentifier.Gold:
                    storeIdentifier = EStoreIdentifier.Gold;
                    break;
                case TEStoreIdentifier.Tickets:
                    storeIdentifier = EStoreIdentifier.Tickets;
                    break;
                case TEStoreIdentifier.ProgressionRewards:
                    storeIdentifier = EStoreIdentifier.Buildings;
                    break;
            }
            return storeIdentifier;
        }
    }
}
