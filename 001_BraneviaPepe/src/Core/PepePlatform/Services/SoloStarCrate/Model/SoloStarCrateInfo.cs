/*
 * Builds the client model of the solo star crate feature from a server status response: the tiers
 * sorted by Priority and the player's stars, claimed tiers and next reset. The current tier is the
 * first unclaimed tier in sorted order, and UpdateState derives from it whether the feature is in
 * progress, ready to open or completed. If the response has no player status, the object keeps its
 * null fields and reports 0 stars, 0 seconds to reset and no current tier.
 */
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Pepe.Client.Services.Transport.SoloCrate;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Services.SoloStarCrate.Model
{
    [System.Serializable]
    public class PlayerSoloCrateStatus
    {
        /// <summary>
        /// ClaimedTiers is stored as given and may be null, which IsTierClaimed reads as no tiers
        /// claimed.
        /// </summary>
        public PlayerSoloCrateStatus(long nextReset, int startingLevel, int currentStars, List<string> claimedTiers)
        {
            NextReset = nextReset;
            StartingLevel = startingLevel;
            CurrentStars = currentStars;
            ClaimedTiers = claimedTiers;
        }

        public long NextReset;
        public int StartingLevel;
        public int CurrentStars;
        public List<string> ClaimedTiers;
    }

    [Serializable]
    public class SoloStarCrateInfo
    {
        public List<SoloStarCrateTier> AvailableSoloStarCrateTiers;
        public PlayerSoloCrateStatus PlayerSoloCrateStatus;
        public ESoloStarCrateFeatureState CurrentState;

        /// <summary>
        /// Gives 0 when the response had no player status.
        /// </summary>
        public int CurrentStars
        {
            get
            {
                if (PlayerSoloCrateStatus == null)
                    return 0;

                return PlayerSoloCrateStatus.CurrentStars;
            }
        }

        /// <summary>
        /// When the player status is missing the method returns before Initialize, so the tiers,
        /// status and state all stay at their defaults.
        /// </summary>
        public SoloStarCrateInfo(TGetSoloCrateStatusResponse soloCrateStatusResponse)
        {
            List<SoloStarCrateTier> availableTiers = ToSoloStarCrateTierList(soloCrateStatusResponse.AvailableTiers);
            TPlayerSoloCrateStatus playerStatus = soloCrateStatusResponse.PlayerSoloCrateStatus;

            if (playerStatus == null)
            {
                Debug.LogError(DebugLogHelper.FormatWithMethodCalls("TPlayerSoloCrateStatus == null"));
                return;
            }

            var playerSoloCrateStatus = new PlayerSoloCrateStatus(
                playerStatus.NextReset, playerStatus.StartingLevel,
                playerStatus.CurrentStars, playerStatus.ClaimedTiers);

            Initialize(availableTiers, playerSoloCrateStatus);
        }

        public SoloStarCrateInfo(List<SoloStarCrateTier> availableSoloStarCrateTiers, PlayerSoloCrateStatus playerSoloCrateStatus)
        {
            Initialize(availableSoloStarCrateTiers, playerSoloCrateStatus);
        }

        private void Initialize(List<SoloStarCrateTier> availableSoloStarCrateTiers, PlayerSoloCrateStatus playerSoloCrateStatus)
        {
            AvailableSoloStarCrateTiers = availableSoloStarCrateTiers;
            PlayerSoloCrateStatus = playerSoloCrateStatus;
            UpdateState();
        }

        /// <summary>
        /// Gives 0 without status, otherwise GlobalTimeFacade's difference in seconds between its
        /// time and NextReset.
        /// </summary>
        public float GetTimeToResetSoloStarCrateInSeconds()
        {
            if (PlayerSoloCrateStatus == null)
                return 0;

            GlobalTimeFacade globalTimeFacade = Frictionless.ServiceFactory.Instance.Resolve<GlobalTimeFacade>();
            float resetTimeInSeconds = globalTimeFacade.GetDifferenceInSeconds(PlayerSoloCrateStatus.NextReset);

            return resetTimeInSeconds;
        }

        /// <summary>
        /// IndexOf yields -1 when GetCurrentTier returns null, just as for missing tiers.
        /// </summary>
        public int GetCurrentCrateTierIndex()
        {
            if (AvailableSoloStarCrateTiers == null)
                return -1;

            return AvailableSoloStarCrateTiers.IndexOf(GetCurrentTier());
        }

        /// <summary>
        /// With claimed tiers [A] and sorted tiers [A, B] this returns B; once all are claimed it
        /// falls back to the first tier by Priority.
        /// </summary>
        public SoloStarCrateTier GetCurrentTier()
        {
            if (PlayerSoloCrateStatus == null)
                return null;

            SoloStarCrateTier firstAvailableTier;
            Boolean allTiersClaimed = AllTiersClaimed(out firstAvailableTier);

            if (allTiersClaimed == false)
            {
                return firstAvailableTier;
            }
            else
            {
                if(AvailableSoloStarCrateTiers == null || AvailableSoloStarCrateTiers.Count == 0)
                {
                    Debug.LogErrorFormat(DebugLogHelper.FormatWithMethodCalls("There are no available tiers!"));
                    return null;
                }

                SoloStarCrateTier firstTier = AvailableSoloStarCrateTiers[0];
                return firstTier;
            }
        }

        /// <summary>
        /// An empty tier list gives false with no tier, so UpdateState leaves the state InProgress;
        /// otherwise it is true only when every tier is claimed.
        /// </summary>
        private Boolean AllTiersClaimed(out SoloStarCrateTier firstAvailableTier)
        {
            firstAvailableTier = null;
            Boolean allClaimed = false;

            for (int i = 0; i < AvailableSoloStarCrateTiers.Count; i++)
            {
                SoloStarCrateTier tier = AvailableSoloStarCrateTiers[i];
                // The flag is set again for each tier and only the unclaimed case clears it and
                // stops, so after a full loop it is true.
                allClaimed = true;

                if (!IsTierClaimed(tier.TierId))
                {
                    allClaimed = false;
                    firstAvailableTier = tier;
                    break;
                }
            }

            return allClaimed;
        }

        private bool IsTierClaimed(string tierId)
        {
            if (PlayerSoloCrateStatus.ClaimedTiers == null)
                return false;

            return PlayerSoloCrateStatus.ClaimedTiers.Contains(tierId);
        }

        /// <summary>
        /// Example with tiers A (5 stars) and B (10 stars) and A claimed: 12 stars gives
        /// ReadyToOpen, 7 stars stays InProgress, and claiming B as well gives Completed.
        /// </summary>
        public void UpdateState()
        {
            CurrentState = ESoloStarCrateFeatureState.InProgress;

            SoloStarCrateTier unclaimedTier;
            Boolean allTiersClaimed = AllTiersClaimed(out unclaimedTier);

            if (allTiersClaimed)
            {
                CurrentState = ESoloStarCrateFeatureState.Completed;
                return;
            }

            // Only the first unclaimed tier is checked, so enough stars for a later tier does not
            // make the feature ready.
            if (unclaimedTier != null && CurrentStars >= unclaimedTier.RequiredStars)
            {
                CurrentState = ESoloStarCrateFeatureState.ReadyToOpen;
                return;
            }
        }

        /// <summary>
        /// A null tier list gives an empty list rather than null, so the null checks on the tiers
        /// only fire when the other constructor was used or the player status was missing.
        /// </summary>
        private static List<SoloStarCrateTier> ToSoloStarCrateTierList(List<TSoloCrateTier> availableTiers)
        {
            var result = new List<SoloStarCrateTier>();

            if (availableTiers != null)
            {
                var localizationService = Frictionless.ServiceFactory.Instance.Resolve<LocalizationService>();

                for (int i = 0, size = availableTiers.Count; i < size; ++i)
                {
                    TSoloCrateTier dtoCrateTier = availableTiers[i];
                    result.Add(new SoloStarCrateTier(dtoCrateTier, localizationService));
                }

                // Ascending Priority decides which tier counts as the first unclaimed one;
                // List.Sort is not stable, so tiers with equal Priority may come out in any order.
                result.Sort(CompareSoloCrateTier);
            }

            return result;
        }

        private static int CompareSoloCrateTier(SoloStarCrateTier x, SoloStarCrateTier y)
        {
            return x.Priority.CompareTo(y.Priority);
        }
    }

    /// <summary>
    /// Client copy of one server tier, with its icon and prefab asset ids taken from the tier's
    /// asset map.
    /// </summary>
    public class SoloStarCrateTier
    {
        private const String _solorStarCrateGenericTitleKey = "solo_star_crate_title";

        public String TierId;
        public int RequiredStars;
        public String RewardId;
        public int Priority;
        public String IconAssetId;
        public String PrefabAssetId;
        public String TitleLocText;

        public SoloStarCrateTier(TSoloCrateTier soloCrateTier, LocalizationService localizationService)
        {
            // Every tier gets the same generic localized title, whatever its id.
            var locTextKey = _solorStarCrateGenericTitleKey;
            var locText = localizationService.Localize(locTextKey);

            TierId = soloCrateTier.Identifier;
            RequiredStars = soloCrateTier.RequiredStars;
            RewardId = soloCrateTier.RewardReference;
            Priority = soloCrateTier.Priority;
            IconAssetId = soloCrateTier.AssetsMap[global::Pepe.Client.Services.Transport.Data.Game.Config.Asset.TEAssetType.Icon]; 
            PrefabAssetId = soloCrateTier.AssetsMap[global::Pepe.Client.Services.Transport.Data.Game.Config.Asset.TEAssetType.Prefab];
            TitleLocText = locText;
        }
    }
}
