/*
 * Wraps one InboxMessage for display and claiming, exposing its fields and deriving extra data
 * from them. Claimable items are built in the constructor and again on UpdateMessage, by passing
 * the message's prizes through the RewardInjection service. The image path and crate reward are
 * wrapped in LazyObject with GetImagePath and GetCrateReward as factories, and GetCrateReward
 * reads ClaimableItems, which the constructor sets last. Title and body text are localized again
 * on every read.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.UI;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.Account;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Common.Localization;
using Branevia.Util;
using Frictionless;

namespace Branevia.Pepe.Core.PepePlatform.Services.Inbox
{
    public class InboxItem
    {
        public string Id => _message.MessageId;

        public EInboxMessageStatus MessageStatus
        {
            get => _message.MessageStatus;
            set => _message.MessageStatus = value;
        }

        public int Priority => _message.Priority;
        public string TitleTextLocKey => _message.MessageTitleText;
        public string BodyTextLocKey => _message.MessageBodyText;
        public string DeepLinkPath => _message.DeepLinkPath;

        public string ImageBundlePath => _lazyImageBundlePath.Value;

        public long ExpirationTime => _message.ExpirationTime;
        public long ArrivalTime => _message.ArrivalTime;
        public GICrate CrateReward => _lazyCrateReward.Value;

        public string FormattedTitleText => GetFormattedMessageText(TitleTextLocKey);

        public string FormattedBodyText => GetFormattedMessageText(BodyTextLocKey);

        /// <summary>
        /// Replaced by UpdateMessage, so every pass-through property reads whichever message is
        /// current.
        /// </summary>
        private InboxMessage _message;
        private readonly LazyObject<string> _lazyImageBundlePath;
        private readonly LazyObject<GICrate> _lazyCrateReward;

        public List<GIItemDropEntity> ClaimableItems { get; private set; }

        public InboxMessageLeaderboardsData LeaderboardsData => _message.LeaderboardsData;

        /// <summary>
        /// Resolved on the first GetClaimableItems call and reused for later updates of the same
        /// item.
        /// </summary>
        private RewardInjection _rewardInjection;

        public InboxItem(InboxMessage message)
        {
            _message = message;
            _lazyImageBundlePath = new LazyObject<string>(GetImagePath);
            _lazyCrateReward = new LazyObject<GICrate>(GetCrateReward);
            ClaimableItems = GetClaimableItems();
        }
        
        /// <summary>
        /// Looks up game items for every claimable item id through GameItemFacade and returns the
        /// first one that is a GICrate, or null when none is, which includes an empty
        /// ClaimableItems list.
        /// </summary>
        private GICrate GetCrateReward()
        {
            var facade = ServiceFactory.Instance.Resolve<GameItemFacade>();

            var itemIds = new List<string>(ClaimableItems.Count);

            for (var i = 0; i < ClaimableItems.Count; i++)
            {
                itemIds.Add(ClaimableItems[i].ItemId);
            }

            var gameItems = facade.GetGameItemsById(itemIds);
            for (var i = 0; i < gameItems.Count; i++)
            {
                var crate = gameItems[i] as GICrate;
                if (crate != null)
                {
                    return crate;
                }
            }

            return null;
        }

        /// <summary>
        /// Only the Icon entry of the asset map is used: its value is looked up as an Asset model
        /// and that GIAsset's UnityPath is returned. A missing Icon entry, a null facade or a model
        /// that is not a GIAsset all give null.
        /// </summary>
        private string GetImagePath()
        {
            string imagePath = null;

            if (_message.AssetMap.TryGetValue(EAssetType.Icon, out var icon))
            {
                var gameItemFacade = ServiceFactory.Instance.Resolve<GameItemFacade>(true);
                if (gameItemFacade != null)
                {
                    var model = gameItemFacade.GetModelById(icon, GameItemType.Asset);
                    if (model is GIAsset asset)
                    {
                        imagePath = asset.UnityPath;
                    }
                }
            }

            return imagePath;
        }
        
        /// <summary>
        /// Copies the message prizes into a fresh list, which is empty when there are none, and
        /// returns whatever RewardInjection gives back for this message id and list.
        /// </summary>
        private List<GIItemDropEntity> GetClaimableItems()
        {
            var claimableItems = new List<GIItemDropEntity>();
            
            if (_message.ClaimablePrizes != null && _message.ClaimablePrizes.Count > 0 )
            {
                claimableItems.AddRange(_message.ClaimablePrizes);
            }
            
            if (_rewardInjection == null)
            {
                _rewardInjection = ServiceFactory.Instance.Resolve<RewardInjection>();
            }

            return _rewardInjection.GetUpdatedRewards(Id, claimableItems);
        }

        public void UpdateMessage(InboxMessage message)
        {
            _message = message;
            // The old list instance is emptied before the new one is assigned, so code still
            // holding the earlier ClaimableItems reference sees an empty list.
            ClaimableItems.Clear();
            ClaimableItems = GetClaimableItems();
        }
        
        /// <summary>
        /// Without leaderboard data the localized template is returned unchanged. With it, {0}, {1}
        /// and {2} receive the account name, the localized league name and the player position; for
        /// example, position 3 fills {2} with 3.
        /// </summary>
        private string GetFormattedMessageText(string localizationKey)
        {
            var localization = ServiceFactory.Instance.Resolve<LocalizationService>();
            var template = localization.Localize(localizationKey);
            if (LeaderboardsData == null)
            {
                return template;
            }

            return string.Format(template,
                AccountSystem.Instance.Name,
                localization.Localize(LeaderboardsData.LeagueNameLocKey),
                LeaderboardsData.PlayerPosition);
        }
    }
}
