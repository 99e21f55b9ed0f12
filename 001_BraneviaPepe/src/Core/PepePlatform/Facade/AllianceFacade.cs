using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Assets.source.Core.PepePlatform.Facade;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.Inventory.LiveOps;
using Branevia.Pepe.Business.Gameplay.Inventory.LiveOps.Alliance;
using Branevia.Pepe.Business.UI;
using Branevia.Pepe.Business.UI.Alliance.Data;
using Branevia.Pepe.Business.UI.Alliance.Joined;
using Branevia.Pepe.Business.UI.Alliance.Messages;
using Branevia.Pepe.Core.PepePlatform.Services.Alliance;
using Branevia.Pepe.Core.PepePlatform.Services.Alliance.Enumeration;
using Branevia.Pepe.Core.PepePlatform.Services.Alliance.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.Recipes;
using Frictionless;

namespace Branevia.Pepe.Core.PepePlatform.Facade
{
    /// <summary>
    /// The player's team: whether the player is in one, its settings and members, joining,
    /// creating, searching and leaving through the team service, and the progress of its events.
    /// </summary>
    public class AllianceFacade
    {
        /// <summary>
        /// Raised by a row of the search results when the player picks it.
        /// </summary>
        public Action<SearchAllianceResult> OnAllianceSearchRowSelected;

        public AllianceFacade()
        {
            AllianceData = new AllianceData();
        }

        /// <summary>
        /// What the team screens pass each other: the last error and whether the last join worked.
        /// </summary>
        public AllianceTempInfo AllianceTempInfo;

        /// <summary>
        /// The settings of the player's team, or of the team being created.
        /// </summary>
        public AllianceData AllianceData { get; set; }

        /// <summary>
        /// The player's team membership, or null.
        /// </summary>
        public PlayerItemAlliance PlayerItemAlliance { get; private set; }

        /// <summary>
        /// The recipe that creates a team, with its cost.
        /// </summary>
        public GIRecipeCreateAlliance AllianceRecipe
        {
            get { return ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemsByType<GIRecipeCreateAlliance>().FirstOrDefault(); }
        }

        private static IAllianceService Service
        {
            get { return ServiceFactory.Instance.Resolve<ClientServices>().Get<IAllianceService>(); }
        }

        public bool IsPlayerInAlliance()
        {
            return PlayerItemAlliance != null && !string.IsNullOrEmpty(PlayerItemAlliance.AllianceId) &&
                   PlayerItemAlliance.State != EStateInAlliance.Kicked && PlayerItemAlliance.State != EStateInAlliance.Left;
        }

        /// <summary>
        /// Reads the player's team from the inventory again and tells the screens.
        /// </summary>
        public void ProcessPlayerAlliance()
        {
            PlayerItemAlliance = ServiceFactory.Instance.Resolve<InventoryFacade>().GetItemsByType(EPlayerItemType.Alliance)
                                               .OfType<PlayerItemAlliance>()
                                               .FirstOrDefault(a => !string.IsNullOrEmpty(a.AllianceId));
            if (PlayerItemAlliance != null)
            {
                AllianceData = new AllianceData(PlayerItemAlliance);
            }

            MessageRouter.RaiseMessage(new AllianceUpdatedMessage());
        }

        /// <summary>
        /// Asks the server for the player's team again, then reads it.
        /// </summary>
        public void ForceRefreshAlliance()
        {
            var inventory = ServiceFactory.Instance.Resolve<InventoryFacade>();
            var ids = inventory.GetItemsByType(EPlayerItemType.Alliance).Select(a => a.PlayerItemId).Distinct().ToList();
            ServiceFactory.Instance.Resolve<ClientServices>().Get<IPlayerInventory>().RefreshItemByUniqueId(ids, items => ProcessPlayerAlliance());
        }

        /// <summary>
        /// The team screen to open: the team's activities for a member, the recommended teams else.
        /// </summary>
        public string GetAllianceUIState()
        {
            return IsPlayerInAlliance() ? UIStateConstants.ALLIANCE_JOINED_ACTIVITIES : UIStateConstants.ALLIANCE_RECOMMENDED;
        }

        /// <summary>
        /// The team events the player takes part in.
        /// </summary>
        public static List<PlayerItemAllianceEvent> GetPlayerAllianceEvents()
        {
            return ServiceFactory.Instance.Resolve<InventoryFacade>().GetItemsByType(EPlayerItemType.LiveOpsEvent)
                                 .OfType<PlayerItemAllianceEvent>()
                                 .ToList();
        }

        /// <summary>
        /// Creates a team with AllianceData, paying AllianceRecipe; onError runs when there is no
        /// recipe to create it with.
        /// </summary>
        public void CreateAlliance(Action onSuccess, Action onError)
        {
            var recipe = AllianceRecipe;
            var alliance = ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemsByType<GIAlliance>().FirstOrDefault();
            if (recipe == null || alliance == null)
            {
                if (onError != null)
                {
                    onError();
                }

                return;
            }

            Service.CreateAlliance(alliance.Id, recipe.Id, AllianceData.Name, AllianceData.Description, AllianceData.FlagSourceId,
                AllianceData.FlagPaletteId, AllianceData.MinLevel, AllianceData.MinTrophyCount, () =>
                {
                    ProcessPlayerAlliance();
                    if (onSuccess != null)
                    {
                        onSuccess();
                    }
                });
        }

        public void GetRecommendedAlliances(Action<List<SearchAllianceResult>> callback)
        {
            Service.GetRecommendedAlliances(callback);
        }

        public void DoSearchAlliances(string query, Action<List<SearchAllianceResult>> callback)
        {
            Service.DoSearchAlliances(query, callback);
        }

        public void JoinAlliance(string allianceId, Action onSuccess)
        {
            Service.JoinAlliance(allianceId, () =>
            {
                AllianceTempInfo.IsJoinAllianceSuccess = true;
                ProcessPlayerAlliance();
                if (onSuccess != null)
                {
                    onSuccess();
                }
            });
        }

        public void KickAllianceMember(string playerId, Action onSuccess)
        {
            Service.KickAlliance(playerId, onSuccess);
        }

        /// <summary>
        /// Sets the lowest level and trophy count a player needs to join, and tells the screens.
        /// </summary>
        public void UpdateSettings(int minLevel, int minTrophyCount)
        {
            AllianceData.MinLevel = minLevel;
            AllianceData.MinTrophyCount = minTrophyCount;
            MessageRouter.RaiseMessage(new AllianceSettingsChanged());
        }

        /// <summary>
        /// The tier of a team event that the team's score stands in. Tiers are the event's reward
        /// scores; Level counts those reached, and past the last one the tier stays on it.
        /// </summary>
        public AllianceEventRewardTier GetCurrentAllianceEventRewardTier(SharedItemAllianceEvent allianceEvent, List<int> tiers)
        {
            var sorted = tiers.OrderBy(t => t).ToList();
            int score = allianceEvent != null ? allianceEvent.TotalScore : 0;
            int level = sorted.Count(t => score >= t);
            bool isLast = sorted.Count == 0 || level >= sorted.Count;

            var tier = new AllianceEventRewardTier
            {
                Level = level,
                CurrentScore = score,
                IsLastTier = isLast
            };

            if (sorted.Count == 0)
            {
                return tier;
            }

            if (isLast)
            {
                tier.StartScore = sorted[sorted.Count - 1];
                tier.EndScore = sorted[sorted.Count - 1];
            }
            else
            {
                tier.StartScore = level > 0 ? sorted[level - 1] : 0;
                tier.EndScore = sorted[level];
            }

            return tier;
        }

        public bool IsAllianceEventOnMaxScore(SharedItemAllianceEvent allianceEvent, List<int> tiers)
        {
            return allianceEvent != null && tiers.Count > 0 && allianceEvent.TotalScore >= tiers.Max();
        }

        /// <summary>
        /// Fills ranking with the scores of the team's members in the event, best first.
        /// </summary>
        public void GetAllianceEventRankList(SharedItemAllianceEvent allianceEvent, PlayerItemAlliance alliance, ref List<PlayerScore> ranking)
        {
            if (ranking == null)
            {
                ranking = new List<PlayerScore>();
            }

            if (allianceEvent == null)
            {
                return;
            }

            var members = alliance != null ? new HashSet<string>(alliance.Players.Select(p => p.Id)) : null;
            ranking.AddRange(allianceEvent.PlayerScores
                                          .Where(s => members == null || members.Count == 0 || members.Contains(s.Id))
                                          .OrderByDescending(s => s.Score));
        }

        /// <summary>
        /// Claims the reward of a team event; a claim that drops its reward ends the event for the
        /// player at once (a refused one answers no drops, and the event stays as it was).
        /// </summary>
        public void ClaimReward(PlayerItemAllianceEvent allianceEvent)
        {
            Service.ClaimActivityReward(allianceEvent.PlayerItemId, drops =>
            {
                if (drops.Count > 0)
                {
                    allianceEvent.ForceClaimedState();
                }

                MessageRouter.RaiseMessage(new AllianceUpdatedMessage());
            });
        }
    }
}
