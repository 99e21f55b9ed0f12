/*
 * Works out which gacha setups the player sees and turns them into display records. The player's
 * inventory holds one gacha prioritization item, which carries groups of tagged references; each
 * group has a weight. For any tag, the group with the highest weight wins. A reference becomes a
 * GachaImpl only if its required assets resolve to Unity paths through the game item catalogue.
 * Lookups by tag and position, by gacha id, and the visible list all rebuild from the inventory on
 * every call, so a refresh of the inventory item changes later results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Branevia.Pepe.Business.Gameplay.Gacha.Setup;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.Inventory.LiveOps;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.PrioritizedModelReference;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Facade.Gacha
{
    public class GachaSetupLoader : IGachaConfigurationProvider, IGachaSetupsProvider
    {
        private readonly InventoryFacade _inventoryFacade;
        private readonly GameItemFacade _gameItemFacade;
        private readonly AssetFacade _assetFacade;

        /// <summary>
        /// Shared fallback so callers can loop over the groups without a null check when the player
        /// has no prioritization item.
        /// </summary>
        private List<PrioritizedModelReferenceGroup> _emptyPrioritizedModelReferenceGroupList =
            new List<PrioritizedModelReferenceGroup>();

        public GachaSetupLoader(InventoryFacade inventory, GameItemFacade gameItemFacade, AssetFacade assetFacade)
        {
            _inventoryFacade = inventory;
            _gameItemFacade = gameItemFacade;
            _assetFacade = assetFacade;
        }

        /// <summary>
        /// Only the first inventory item of type Gacha is cast, because FirstOrDefault stops there,
        /// and it must be a PlayerItemGachaPrioritization.
        /// </summary>
        private PlayerItemGachaPrioritization GetPlayerItemGachaPrioritization()
        {
            return _inventoryFacade.GetItemsByType(EPlayerItemType.Gacha)
                .Cast<PlayerItemGachaPrioritization>().FirstOrDefault();
        }

        /// <summary>
        /// Picks the reference at the tag's current position moved by positionDelta and wraps it
        /// around the list. Returns null for an unknown tag, an empty list, or an entry whose model
        /// is not a GIGacha.
        /// </summary>
        private GIGacha GetGachaByTag(string gachaTag, int positionDelta)
        {
            var gachaReference = GetGachaReferenceByTag(gachaTag);

            if (gachaReference == null || gachaReference.ModelReferences.Count == 0)
            {
                return null;
            }

            var references = gachaReference.ModelReferences;
            var count = references.Count;
            var position = gachaReference.CurrentPosition + positionDelta;

            // This could be done faster with '&' but some references are evolutions
            // we need to ensure we are not desynchronizing to part of a evolution
            var clampedPosition = position - count * (position / count);

            var item = references[clampedPosition].Model as GIGacha;
            return item;
        }

        public string GetDefaultTag()
        {
            // OrderBy is stable, so among setups with equal lowest weight the first one produced
            // by GetGachaImpls wins. Returns null when nothing is visible.
            var gachaImpl = GetGachaImpls().OrderBy(i => i.Weight).FirstOrDefault();

            return gachaImpl?.Name;
        }

        private List<PrioritizedModelReferenceGroup> GetGachaReferenceGroups()
        {
            var gachaPrioritization = GetPlayerItemGachaPrioritization();
            return gachaPrioritization != null
                ? gachaPrioritization.GachaPrioritizedModelGroups
                : _emptyPrioritizedModelReferenceGroupList;
        }

        public GIGacha GetGachaByTag(string gachaTag)
        {
            return GetGachaByTag(gachaTag, 0);
        }

        public GIGacha GetNextGachaByTag(string gachaTag)
        {
            // Uses the same wrap-around as the current lookup, so past the last reference this
            // returns the first one.
            return GetGachaByTag(gachaTag, 1);
        }

        /// <summary>
        /// Maps a gacha model id back to the tag that lists it. The group rule matches
        /// GetGachaReferenceByTag: the highest-weight group containing the id wins.
        /// </summary>
        public string GetGachaTagByGachaId(string id)
        {
            var gachaReferenceGroups = GetGachaReferenceGroups();
            if (gachaReferenceGroups == null)
            {
                return null;
            }

            PrioritizedModelReference foundReference = null;
            PrioritizedModelReferenceGroup foundGroup = null;


            for (var i = 0; i < gachaReferenceGroups.Count; i++)
            {
                var group = gachaReferenceGroups[i];
                // Skips groups that cannot beat the current match; equal weight also skips, so
                // ties keep the earlier group.
                if (foundGroup != null && foundGroup.Weight >= group.Weight)
                {
                    continue;
                }

                PrioritizedModelReference innerForucFound = null;
                foreach (var referenceKeyPair in group.PrioritizedModelReferences)
                {
                    // Inside one group the search stops at the first entry, in dictionary
                    // enumeration order, whose model list contains the id.
                    var giModelReference = referenceKeyPair.Value.ModelReferences.Find(found => found.ModelId == id);
                    if (giModelReference == null)
                    {
                        continue;
                    }

                    innerForucFound = referenceKeyPair.Value;
                    break;
                }

                if (innerForucFound == null)
                {
                    continue;
                }

                foundReference = innerForucFound;
                foundGroup = group;
            }

            return foundReference?.Tag;
        }

        public void RefreshGacha(Action<List<PlayerItem>> callback)
        {
            // With no prioritization item nothing is requested, and the callback is never invoked.
            var playerItem = GetPlayerItemGachaPrioritization();
            if (playerItem != null)
            {
                _inventoryFacade.RefreshItemByUniqueId(playerItem.PlayerItemId, callback);
            }
        }

        /// <summary>
        /// Null or empty tags return null immediately. Example: three groups of weights 1, 5 and 5
        /// that all contain the tag resolve to the second group, because the third one's equal
        /// weight is skipped.
        /// </summary>
        public PrioritizedModelReference GetGachaReferenceByTag(string gachaTag)
        {
            if (string.IsNullOrEmpty(gachaTag))
            {
                return null;
            }

            var gachaReferenceGroups = GetGachaReferenceGroups();
            PrioritizedModelReference foundReference = null;
            PrioritizedModelReferenceGroup foundGroup = null;

            for (var i = 0; i < gachaReferenceGroups.Count; i++)
            {
                var group = gachaReferenceGroups[i];
                if (foundGroup != null && foundGroup.Weight >= group.Weight)
                {
                    continue;
                }

                PrioritizedModelReference gachaModelReference;
                if (!group.PrioritizedModelReferences.TryGetValue(gachaTag, out gachaModelReference))
                {
                    continue;
                }

                foundReference = gachaModelReference;
                foundGroup = group;
            }

            return foundReference;
        }

        public GachaImpl GetGachaImplByTag(string gachaTag)
        {
            var gachaReference = GetGachaReferenceByTag(gachaTag);
            return gachaReference != null ? GetGachaImpl(gachaReference) : null;
        }

        /// <summary>
        /// Builds one reference per distinct tag across all groups, taking each tag from its
        /// highest-weight group; on equal weight the earlier group keeps the tag.
        /// </summary>
        public List<PrioritizedModelReference> GetGachaReferences()
        {
            var gachaReferences = new List<PrioritizedModelReference>();

            var gachaReferenceGroups = GetGachaReferenceGroups();
            if (gachaReferenceGroups != null)
            {
                var resultingGroupByTag = new Dictionary<string, PrioritizedModelReferenceGroup>();
                for (var i = 0; i < gachaReferenceGroups.Count; i++)
                {
                    var group = gachaReferenceGroups[i];
                    foreach (var referenceKeyPair in group.PrioritizedModelReferences)
                    {
                        PrioritizedModelReferenceGroup foundGroup;
                        if (resultingGroupByTag.TryGetValue(referenceKeyPair.Key, out foundGroup) &&
                            foundGroup.Weight >= group.Weight)
                        {
                            continue;
                        }

                        resultingGroupByTag[referenceKeyPair.Key] = group;
                    }
                }

                foreach (var group in resultingGroupByTag)
                {
                    // The key was read from this same group's dictionary, so indexing it cannot
                    // miss.
                    gachaReferences.Add(group.Value.PrioritizedModelReferences[group.Key]);
                }
            }

            return gachaReferences;
        }

        /// <summary>
        /// After the tutorial, every reference that converts is returned. The result is a lazy LINQ
        /// query, so the tutorial check is done once, but references are reread each time it is
        /// enumerated.
        /// </summary>
        public IEnumerable<GachaImpl> GetGachaImpls()
        {
            bool isTutorialFinished = ServiceFactory.Instance
                .Resolve<TutorialFacade>().IsTutorialCompleted();

            if (isTutorialFinished)
            {
                return GetGachaReferences().Select(GetGachaImpl).Where(i => i != null);
            }
            else
            {
                var gachaPossibleResults = new List<GachaImpl>();
                var gachaReferences = GetGachaReferences();
                // Before the tutorial ends, tags that have a live-ops player event are dropped.
                LiveOpsEventFacade gameItemFacade = ServiceFactory.Instance.Resolve<LiveOpsEventFacade>();
                for (int i = 0; i < gachaReferences.Count; i++)
                {
                    var gachaReference = gachaReferences[i];

                    PlayerItemGachaEvent playerGachaEvent = gameItemFacade.GetPlayerEventForGachaTag(gachaReference.Tag);

                    //Do not show the gachas items
                    //All the gachas that are part of an event are shown soo if it is not null it means that it is part of a LiveOp
                    if (playerGachaEvent != null)
                    {
                        continue;
                    }

                    var gachaImpl = GetGachaImpl(gachaReference);
                    if (gachaImpl == null)
                    {
                        continue;
                    }

                    gachaPossibleResults.Add(gachaImpl);
                }

                return gachaPossibleResults;
            }
        }

        /// <summary>
        /// Returns null when the asset type is not mapped or the mapped id does not resolve to a
        /// GIAsset.
        /// </summary>
        private string GetAssetPathFromMap(PrioritizedModelReference prioritizedReference,
            EAssetType type)
        {
            string assetGuid;
            if (!prioritizedReference.AssetsMap.TryGetValue(type, out assetGuid))
            {
                return null;
            }

            var asset = _gameItemFacade.GetModelById(assetGuid, GameItemType.Asset) as GIAsset;
            if (asset == null)
            {
                return null;
            }

            return asset.UnityPath;
        }

        /// <summary>
        /// Turns one reference into a display record or returns null. Tutorial and first-time-user
        /// tags are always excluded, matched case-insensitively on the lowercased tag.
        /// </summary>
        private GachaImpl GetGachaImpl(PrioritizedModelReference prioritizedReference)
        {
            var tag = prioritizedReference.Tag.ToLower();
            if (tag.Contains("tutorial") || tag.Contains("ftue"))
            {
                return null;
            }

            if (prioritizedReference.AssetsMap == null || prioritizedReference.AssetsMap.Count == 0)
            {
                return null;
            }


            var regionalBool = GetAssetPathFromMap(prioritizedReference, EAssetType.GachaIsRegionalBool);
            var buttonImage = GetAssetPathFromMap(prioritizedReference, EAssetType.GachaButtonImage);
            var gacha = GetAssetPathFromMap(prioritizedReference, EAssetType.GachaWheel);
            // The character path is optional; a missing one leaves CharacterGameItemId null.
            var character = GetAssetPathFromMap(prioritizedReference, EAssetType.GachaCharacterGameItemId);

            string title = LocalizationFacade.GetLocalizationKey(prioritizedReference,
                "TITLE", _assetFacade, EAssetType.TitleKey);

            string description = LocalizationFacade.GetLocalizationKey(prioritizedReference,
                "DESCRIPTION", _assetFacade, EAssetType.DescriptionKey);

            string shortDescription = LocalizationFacade.GetLocalizationKey(prioritizedReference,
                "SHORT_DESCRIPTION", _assetFacade, EAssetType.TitleKey);

            // The regional flag, button image and wheel are required. The error lists each missing
            // type under the lowercased tag.
            if (string.IsNullOrEmpty(regionalBool) || string.IsNullOrEmpty(buttonImage) ||
                string.IsNullOrEmpty(gacha))
            {
                var sb = new StringBuilder();
                sb.AppendLine("One or more assets not found on assetMapping for gachaTag = " + tag);
                if (string.IsNullOrEmpty(regionalBool))
                {
                    sb.AppendLine(EAssetType.GachaIsRegionalBool.ToString());
                }

                if (string.IsNullOrEmpty(buttonImage))
                {
                    sb.AppendLine(EAssetType.GachaButtonImage.ToString());
                }

                if (string.IsNullOrEmpty(gacha))
                {
                    sb.AppendLine(EAssetType.GachaWheel.ToString());
                }

                var message = sb.ToString();
                Debug.LogError(message);
                return null;
            }

            return new GachaImpl
            {
                CharacterGameItemId = character,
                Weight = prioritizedReference.Weight,
                Name = prioritizedReference.Tag,
                Gacha = gacha,
                IsRegional = bool.Parse(regionalBool),
                ButtonImage = buttonImage,
                TitleKey = title,
                DescriptionKey = description,
                ShortDescriptionKey = shortDescription
            };
        }
    }
}
