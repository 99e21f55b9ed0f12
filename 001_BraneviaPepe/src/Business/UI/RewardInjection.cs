/*
 * Adds leaderboard point rewards to reward lists whose reward id a running event leaderboard maps
 * to a score. A cache maps each reward id, taken from RewardScoreMap keys, to one extra reward per
 * leaderboard instance. Each public GetUpdatedRewards overload first refreshes that cache from the
 * event leaderboard facade. When the id is null, empty or has no entries, it returns the input
 * unchanged. Otherwise it returns a new collection with the extras appended, as drop entities,
 * store material data or a cloned RewardInfoList.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.UI.Store.V2;
using Branevia.Pepe.Common.Util.Collections;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Facade.GenericInfoButton;
using Branevia.Pepe.Core.PepePlatform.Model.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using UnityEngine;

namespace Branevia.Pepe.Business.UI
{
    public class RewardInjection
    {
        private readonly GameItemFacade _gameItemFacade;
        private readonly EventLeaderboardFacade _eventLeaderboardFacade;

        /// <summary>
        /// Keyed by reward id. It lives as long as this object and is edited, not rebuilt, by each
        /// refresh.
        /// </summary>
        private readonly Dictionary<string, List<AdditionalReward>> _additionalRewards =
            new Dictionary<string, List<AdditionalReward>>();

        /// <summary>
        /// Scratch list, cleared and refilled on every refresh.
        /// </summary>
        private readonly List<EventLeaderboardInfo> _leaderboards = new List<EventLeaderboardInfo>();

        /// <summary>
        /// One extra reward: the leaderboard instance id as item id, the score from the
        /// leaderboard's map as amount, and the score icon. AsGIItemDropEntity and
        /// AsStorePurchasedMaterialData build their object on first use and return that same
        /// instance on later calls.
        /// </summary>
        private class AdditionalReward
        {
            public string AdditionalRewardId;
            public int Amount;
            public string AssetPath;
            public GIModel Item;

            private GIReward _giReward;
            private GIItemDropEntity _giItemDropEntity;
            private StorePurchasedMaterialData _storePurchasedMaterialData;
            private RewardInfoList _rewardInfoList;
            private RewardInfoList _rewardInfoListSource;

            public GIItemDropEntity AsGIItemDropEntity()
            {
                return _giItemDropEntity ??=
                    new GIItemDropEntity(AdditionalRewardId, Amount, true);
            }

            public StorePurchasedMaterialData AsStorePurchasedMaterialData()
            {
                return _storePurchasedMaterialData ??= new StorePurchasedMaterialData
                {
                    Amount = Amount,
                    MaterialGameItem = Item
                };
            }

            /// <summary>
            /// Clones the given list and appends this reward as guaranteed with weight 0. The
            /// clone is reused only while the same list instance is passed in.
            /// </summary>
            public RewardInfoList AsRewardInfoList(RewardInfoList original, GameItemFacade gameItemFacade)
            {
                // Rebuilt when nothing is cached or a different list instance is passed.
                // GetUpdatedRewards passes a fresh clone on each call, so there it is rebuilt
                // every time.
                if (_rewardInfoList == null || !ReferenceEquals(_rewardInfoListSource, original))
                {
                    _rewardInfoListSource = original;
                    _rewardInfoList = (RewardInfoList)original.Clone();
                    
                    // Min and Max both equal Amount, so a score of 30 shows as exactly 30 rather
                    // than a range.
                    _rewardInfoList.Guaranteed.Add(new RewardInfoItem(new global::Pepe.Client.Services.Transport.InfoButton.TRewardItem
                    {
                        GameItemId = AdditionalRewardId,
                        DescriptionKey = string.Empty,
                        Icon = AssetPath,
                        Min = Amount,
                        Max = Amount,
                        Special = true,
                        Weight = 0
                    }, 
                        gameItemFacade));
                }
                return _rewardInfoList;
            }
        }

        public RewardInjection(GameItemFacade gameItemFacade, EventLeaderboardFacade eventLeaderboardFacade)
        {
            _gameItemFacade = gameItemFacade;
            _eventLeaderboardFacade = eventLeaderboardFacade;
        }

        /// <summary>
        /// Brings _additionalRewards in line with the leaderboards the facade currently returns. It
        /// only adds entries for started leaderboards and removes entries for ones in another
        /// state.
        /// </summary>
        private void GetEventLeaderboardsRewards()
        {
            _leaderboards.Clear();
            _eventLeaderboardFacade.GetEventLeaderboards(_leaderboards, false);

            for (int i = 0; i < _leaderboards.Count; i++)
            {
                var leaderboard = _leaderboards[i];
                // Leaderboards without a non-empty map are skipped with a warning, and any cached
                // entries for them stay as they were.
                if (leaderboard.Config?.RewardScoreMap == null || leaderboard.Config.RewardScoreMap.Count == 0)
                {
                    Debug.LogWarning("No config or reward score map found for " + leaderboard.InstanceId);
                    continue;
                }

                // Any state other than Started removes this instance's entry under every key in
                // its map, and keys left empty are dropped.
                if (leaderboard.State != EEventLeaderboardState.Started)
                {
                    foreach (var reward in leaderboard.Config.RewardScoreMap)
                    {
                        if (_additionalRewards.TryGetValue(reward.Key, out var rewardsForKey))
                        {
                            rewardsForKey.RemoveAll(additionalReward =>
                                additionalReward.AdditionalRewardId == leaderboard.InstanceId);

                            if (rewardsForKey.IsNullOrEmpty())
                                _additionalRewards.Remove(reward.Key);
                        }
                    }
                    continue;
                }

                var giReward =
                    new GILeaderboardPoint(leaderboard.InstanceId, leaderboard.Config.ScoreIcon);
                // A point item for this instance is registered client-side on every refresh while
                // the leaderboard is started.
                _gameItemFacade.AddClientSideGameItem(giReward);

                foreach (var reward in leaderboard.Config.RewardScoreMap)
                {
                    if (!_additionalRewards.TryGetValue(reward.Key, out var rewardsForKey))
                    {
                        rewardsForKey = new List<AdditionalReward>();
                        _additionalRewards.Add(reward.Key, rewardsForKey);
                    }

                    // The Exists check keeps repeated refreshes from adding duplicates, so an
                    // existing entry keeps the Amount it was created with.
                    if (!rewardsForKey.Exists(additionalReward =>
                        additionalReward.AdditionalRewardId == leaderboard.InstanceId))
                    {
                        rewardsForKey.Add(new AdditionalReward
                            {
                                AdditionalRewardId = leaderboard.InstanceId, Amount = reward.Value,
                                AssetPath = leaderboard.Config.ScoreIcon, Item = giReward
                            }
                        );
                    }
                }
            }
        }

        public List<GIItemDropEntity> GetUpdatedRewards(string rewardId, List<GIItemDropEntity> originalRewards)
        {
            if (!IsValidId(rewardId)) return originalRewards;

            GetEventLeaderboardsRewards();

            if (!_additionalRewards.TryGetValue(rewardId, out var additionalRewards))
                return originalRewards;

            // Example: if reward id "r1" is mapped by one started leaderboard to 30, two original
            // entries come back as a new list of three, the last with the leaderboard instance id
            // and amount 30. A null original gives a list of only the extras.
            var result = new List<GIItemDropEntity>();
            if (originalRewards != null)
                result.AddRange(originalRewards);

            foreach (var additionalReward in additionalRewards)
            {
                result.Add(additionalReward.AsGIItemDropEntity());
            }

            return result;
        }

        /// <summary>
        /// Same flow as the drop-entity overload, but the extras are store material entries whose
        /// MaterialGameItem is the leaderboard point item.
        /// </summary>
        public List<StorePurchasedMaterialData> GetUpdatedRewards(string rewardId,
            List<StorePurchasedMaterialData> originalRewards)
        {
            if (!IsValidId(rewardId)) return originalRewards;

            GetEventLeaderboardsRewards();

            if (!_additionalRewards.TryGetValue(rewardId, out var additionalRewards))
                return originalRewards;

            var result = new List<StorePurchasedMaterialData>();
            if (originalRewards != null)
                result.AddRange(originalRewards);

            foreach (var additionalReward in additionalRewards)
            {
                result.Add(additionalReward.AsStorePurchasedMaterialData());
            }

            return result;
        }
        /// <summary>
        /// With several additional rewards, each reward extends the list built by the previous
        /// one, so the last reward's result holds all of them.
        /// </summary>
        public RewardInfoList GetUpdatedRewards(string rewardId, RewardInfoList originalRewards)
        {
            if (!IsValidId(rewardId)) return originalRewards;

            GetEventLeaderboardsRewards();

            if (!_additionalRewards.TryGetValue(rewardId, out var additionalRewards))
                return originalRewards;

            // Cloned first so the caller's instance is never the one handed to AsRewardInfoList.
            // Example: extras A and B on clone C0 give C1 = C0 plus A, then C2 = C1 plus B, and C2
            // is returned.
            RewardInfoList rewardInfoList = (RewardInfoList)originalRewards.Clone();

            foreach (var additionalReward in additionalRewards)
            {
                rewardInfoList = additionalReward.AsRewardInfoList(rewardInfoList, _gameItemFacade);
            }

            return rewardInfoList;
        }

        /// <summary>
        /// A null or empty id logs a warning and makes every overload return its input unchanged.
        /// </summary>
        private bool IsValidId(string rewardId)
        {
            var isValidId = !string.IsNullOrEmpty(rewardId);
            if (!isValidId) Debug.LogWarning("Invalid rewardId to inject rewards.");
            return isValidId;
        }
    }
}
