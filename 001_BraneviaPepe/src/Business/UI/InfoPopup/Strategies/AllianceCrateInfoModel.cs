/*
 * Holds the selection state behind an alliance event's crate popup. Setup copies the event's
 * reward keys into Tiers, creates the alliance list once, then calls Update. Update finds the
 * player's shared event in the first alliance and asks AllianceFacade for the current tier.
 * CurrentRewardIndex points into Tiers, and Reward turns that index into the crate shown. Reset
 * only disables the live alliance list, so the next Setup can reuse it.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.Inventory.LiveOps.Alliance;
using Branevia.Pepe.Business.UI.Alliance.Joined;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.InfoPopup.Strategies {
    public class AllianceCrateInfoModel {
        /// <summary>
        /// Reused across Setup calls, so it is cleared and refilled each time. Each entry is a key
        /// into GameItem.Rewards, and the strategy compares Tiers[0] against the player's score.
        /// </summary>
        public readonly List<int> Tiers = new List<int>(8);
        /// <summary>
        /// Assigned only by Update. If no matching shared event is found, it keeps its previous
        /// value, which is null before the first successful Update.
        /// </summary>
        public AllianceEventRewardTier Tier;
        /// <summary>
        /// Zero-based index into Tiers, moved by the strategy's navigation and secondary action.
        /// </summary>
        public int CurrentRewardIndex;

        public AllianceCrateInfoPopupContext Context { get; private set; }
        public GIAllianceEvent GameItem { get; private set; }
        public SharedItemAllianceEvent SharedItem { get; private set; }
        public UpToDatePlayerItemTypeList<PlayerItemAlliance> PlayerAlliances { get; private set; }

        /// <summary>
        /// Maps the index to a key, then the key to a crate. For example, with Tiers [100, 250] and
        /// index 1, this returns Rewards[250]. The direct cast throws if that reward is not a
        /// GICrate.
        /// </summary>
        public GICrate Reward {
            get {
                int level = Tiers[CurrentRewardIndex];
                return (GICrate) GameItem.Rewards[level];
            }
        }

        /// <summary>
        /// Tier.Level is one-based, so the lowest reachable index is the player's own tier. Level 3
        /// gives index 2, and Level 0 clamps to 0. Reads Tier, so Tier must be set.
        /// </summary>
        public bool HasPreviousRewardLevel => CurrentRewardIndex > Mathf.Max(0, Tier.Level - 1);
        public bool HasNextRewardLevel => CurrentRewardIndex < Tiers.Count - 1;
        public bool IsPlayerRewardSelected => Mathf.Max(0, Tier.Level - 1) == CurrentRewardIndex;
        /// <summary>
        /// One-based level used in the header text, e.g. index 2 gives 3.
        /// </summary>
        public int CurrentCrateLevel => CurrentRewardIndex + 1;

        
        public void Setup(AllianceCrateInfoPopupContext context, Action onPlayerItemAllianceUpdated) {
            Context = context;
            GameItem = Context.PlayerItem.GetGameItem<GIAllianceEvent>();
            
            Tiers.Clear();
            Tiers.AddRange(GameItem.Rewards.Keys);
            
            // Built only on the first Setup. Later calls keep this list and the callback passed
            // the first time.
            if (PlayerAlliances == null) {
                var inventoryFacade = ServiceFactory.Instance.Resolve<InventoryFacade>();
                PlayerAlliances = new UpToDatePlayerItemTypeList<PlayerItemAlliance>(
                    inventoryFacade.GetItemsByType(EPlayerItemType.Alliance)
                        .ConvertAll(p => p as PlayerItemAlliance),
                    onPlayerItemAllianceUpdated,
                    false);
            }

            Update();
        }

        public void Update() {
            SharedItem = null;
            // Searches only the first alliance's events, matching EventId to the player item id
            // with an ordinal comparison.
            foreach (var sharedItem in PlayerAlliances[0].Events) {
                if (!sharedItem.EventId.Equals(Context.PlayerItem.ItemId, StringComparison.Ordinal)) {
                    continue;
                }

                SharedItem = sharedItem;
                break;
            }
            // On a miss, Update logs and returns, leaving Tier and the selection unchanged.
            if (SharedItem == null) {
                Debug.LogErrorFormat("[AllianceCrateInfoModel::Update] Couldn't found 'SharedItemAllianceEvent' by id: {0}", 
                    Context.PlayerItem.ItemId);
                return;
            }
            
            
            var allianceFacade = ServiceFactory.Instance.Resolve<AllianceFacade>();
            Tier = allianceFacade.GetCurrentAllianceEventRewardTier(SharedItem, Tiers);
        }

        public void Reset() {
            if (PlayerAlliances != null) {
                PlayerAlliances.SetEnabled(false);    
            }
            
        }
    }
}
