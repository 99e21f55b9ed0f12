/*
 * Builds the data for one opponent on the attack map, either from a matchmaking entry or from
 * revenge info plus the crate at stake. Both constructors resolve the crate item through
 * GameItemFacade and derive the crate's remaining open time in seconds from server time. They
 * price opening the crate early through GetCrateCostToOpen, which finds the crate's instant-open
 * recipe and reads its gem amount. MatchmakingSearchResult bundles a list of these entries with
 * the search expiration and the number of refreshes left.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.TownRaid;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.Recipes;
using Frictionless;
using Pepe.Client.Services.Transport.Battle;
using Pepe.Client.Services.Transport.Matchmaking.V1;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Model
{
    /// <summary>
    /// Data that represents each opponent available to be selected on AttackMap screen
    /// </summary>
    public class MatchmakingEntry
    {
        /// <summary>
        /// Returned as the gem price when the crate has no instant-open recipe or no gem
        /// ingredient, so such a crate shows this very large price instead of zero.
        /// </summary>
        const int _errorCost = 999999999;

        public MatchmakingEntry(TMatchmakingEntry entry)
        {
            OriginalObject = entry;
            var currentTime = ServiceFactory.Instance.Resolve<GlobalTimeFacade>().ServerTime();
            PlayerId = entry.TargetId;
            MatchMakingId = entry.MatchmakingId;
            Name = entry.Name;
            Level = entry.Level;
            TargetRegionId = entry.TargetRegion;
            Crate = ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemById(entry.CrateIdentifier, GameItemType.Crate) as GICrate;
            _crateReadyAtMillis = entry.ReadyAtMillis;
            Trophies = entry.Trophies;
            MaxTrophiesRewarded = entry.MaxTrophiesAwarded;
            // Without a resolved crate, TimeToOpen and CrateOpenCost stay zero.
            if (Crate != null)
            {
                // A ReadyAtMillis of zero or less means the timer has not started, so the full
                // open time is used.
                var timeToOpenMillis = entry.ReadyAtMillis > 0 ? entry.ReadyAtMillis - currentTime : Crate.TimeToOpenMillis;
                TimeToOpen = Mathf.CeilToInt(timeToOpenMillis / 1000f);
                // The gem price is multiplied by the ceiling of remaining time over full time.
                // With a full time of 3,600,000 ms and 1,800,000 ms left, 0.5 rounds up to 1,
                // giving one times the price. A crate 500 ms past ready gives ceil(-0.5) = 0, so
                // both the seconds and the cost are 0.
                CrateOpenCost = Mathf.CeilToInt((float)timeToOpenMillis / Crate.TimeToOpenMillis) * GetCrateCostToOpen(Crate.Id);
            }
                
            // entry.DefenderList must be non-null, and each defender is converted into its own
            // RemoteTownRaidCharAttribs.
            DefendersList = new List<RemoteTownRaidCharAttribs>(entry.DefenderList.Count);
            for (int i = 0; i < entry.DefenderList.Count; i++)
            {
                DefendersList.Add(new RemoteTownRaidCharAttribs(entry.DefenderList[i]));
            }

            IsBot = entry.Bot;
            TitleId = entry.ActiveTitle;
        }
        /// <summary>
        /// Revenge path: the crate comes from the player's item and trophies are zero.
        /// MatchMakingId, IsBot, TitleId and OriginalObject keep their defaults. The crate must
        /// resolve, because its TimeToOpenMillis is read without a check. The open time is always
        /// measured from ReadyAtMillis.
        /// </summary>
        public MatchmakingEntry(RevengeInfoResult info, PlayerItemCrate playerItemCrate)
        {
            var currentTime = ServiceFactory.Instance.Resolve<GlobalTimeFacade>().ServerTime();
            
            Name = info.Name;
            Level = info.Level;
            Crate = ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemById<GICrate>(playerItemCrate.ItemId, GameItemType.Unknown);
            TargetRegionId = info.Region;
            Trophies = 0;
            MaxTrophiesRewarded = 0;
            PlayerId = info.PlayerId;
            _crateReadyAtMillis = playerItemCrate.ReadyAtMillis;
            var timeToOpenMillis = playerItemCrate.ReadyAtMillis - currentTime;
            TimeToOpen = Mathf.CeilToInt(timeToOpenMillis / 1000f);
            CrateOpenCost = Mathf.CeilToInt((float)timeToOpenMillis / Crate.TimeToOpenMillis) * GetCrateCostToOpen(Crate.Id);
            SharedCrateId = playerItemCrate.PlayerItemId;
            // The list from info is assigned directly, so both objects share the same list
            // instance.
            DefendersList = info.Defenders;
        }

        public string PlayerId
        {
            get;
            private set;
        }
        public string Name
        {
            get;
            private set;
        }
        public int Level
        {
            get; 
            private set;
        }
        public GICrate Crate
        {
            get;
            private set;
        }
        public int CrateOpenCost
        {
            get;
            private set;
        }
        public int TimeToOpen
        {
            get;
            private set;
        }
        public string TargetRegionId
        {
            get;
            private set;
        }
        public int Trophies
        {
            get;
            private set;
        }

        public int MaxTrophiesRewarded
        {
            get;
            private set;
        }
        public string MatchMakingId
        {
            get;
            private set;
        }
        public string SharedCrateId
        {
            get;
            private set;
        }

        public bool IsBot { get; private set; }

        public string TitleId { get; private set; }

        public List<RemoteTownRaidCharAttribs> DefendersList
        {
            get;
            private set;
        }
        public object OriginalObject { get; private set; }

        /// <summary>
        /// Server time in milliseconds at which the crate opens; 0 or less while its timer has not started.
        /// </summary>
        private readonly long _crateReadyAtMillis;

        public int CrateTotalTimeToOpenInSeconds()
        {
            return Crate != null ? Mathf.CeilToInt(Crate.TimeToOpenMillis / 1000f) : 0;
        }

        /// <summary>
        /// Seconds left at currentTime (server milliseconds); a crate whose timer has not started takes its whole open time.
        /// </summary>
        public virtual int CrateRemainingTimeToOpenInSeconds(long currentTime)
        {
            // Ready at 10,500 with current time 9,000 gives 1.5, rounded up to 2 seconds. After
            // the ready time the result is zero or negative.
            return _crateReadyAtMillis > 0 ? Mathf.CeilToInt((_crateReadyAtMillis - currentTime) / 1000f) : CrateTotalTimeToOpenInSeconds();
        }

        /// <summary>
        /// Finds the first GIRecipeInstantOpenCrate whose ApplicableToHash contains the hash of the
        /// crate id. It returns the Amount of that recipe's ingredient whose ItemId is the
        /// inventory's gem currency, and returns _errorCost if either lookup fails.
        /// </summary>
        private static int GetCrateCostToOpen(string crateId)
        {
            var crateIdHash = crateId.GetHashCode();
            
            var sIRecipe = ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemsByType<GIRecipeInstantOpenCrate>().Find(
                (i => i.ApplicableToHash.Contains(crateIdHash)));

            if (sIRecipe == null)
            {
                //There is no open crate sooner for this Crate
                return _errorCost;
            }

            var recipeIngredient = sIRecipe.Ingredients.FirstOrDefault(i => i.ItemId == ServiceFactory.Instance.Resolve<InventoryFacade>().Currency.GemId);
            return recipeIngredient != null ? recipeIngredient.Amount : _errorCost;
        }
    }

    /// <summary>
    /// Expiration is stored as given, and refreshesRemaining is zero when omitted.
    /// </summary>
    public class MatchmakingSearchResult
    {
        public MatchmakingSearchResult(List<MatchmakingEntry> searchResult, long expiration, int refreshesRemaining = 0)
        {
            EntryList = searchResult;
            Expiration = expiration;
            RefreseshesRemaining = refreshesRemaining;
        }

        public List<MatchmakingEntry> EntryList { get; private set; }
        public long Expiration { get; private set; }
        public int RefreseshesRemaining { get; private set; }
    }
}
