/*
 * Gives screens one entry point for reward information and info popups. The Get and List methods
 * pass straight through to the reward info service, which is looked up from the client services on
 * every call and answers through the callbacks. The ShowInfoPopup overloads each move the UI
 * manager to a different info popup state, passing either the item itself or a small context
 * object holding the data and actions that popup needs.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory.LiveOps;
using Branevia.Pepe.Business.Loading;
using Branevia.Pepe.Business.UI;
using Branevia.Pepe.Business.UI.InfoPopup.Strategies;
using Branevia.Pepe.Business.UI.Store;
using Branevia.Pepe.Core.PepePlatform.Facade.Store;
using Branevia.Pepe.Core.PepePlatform.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GenericInfoButton;
using Branevia.UI.Base;
using Frictionless;

namespace Branevia.Pepe.Core.PepePlatform.Facade.GenericInfoButton
{
    /// <summary>
    /// The info button of rewards, crates, gachas and products: asks the reward info service what a
    /// reward holds, and opens the info popup of a thing with what it needs.
    /// </summary>
    public class InfoButtonFacade
    {
        private readonly IMessageRouter _messageRouter;
        private readonly IClientServices _clientServices;

        /// <summary>
        /// Both dependencies are stored as given; the reward info service is resolved from
        /// clientServices only when a request is made.
        /// </summary>
        public InfoButtonFacade(IMessageRouter messageRouter, IClientServices clientServices)
        {
            _messageRouter = messageRouter;
            _clientServices = clientServices;
        }

        private BaseRewardInfoService Service
        {
            // Not cached, so whichever service the client services hold at call time answers.
            get { return _clientServices.Get<BaseRewardInfoService>(); }
        }

        public void GetRewardInfo(string rewardId, Action<RewardInfoList> callback, Action errorCallback = null)
        {
            Service.GetRewardInfo(rewardId, callback, errorCallback);
        }

        public void GetGachaRewardInfo(string rewardId, Action<RewardInfoList> callback, Action errorCallback = null)
        {
            Service.GetGachaRewardInfo(rewardId, callback, errorCallback);
        }

        public void GetProductRewardInfo(string productId, Action<RewardInfoList> callback, Action errorCallback = null)
        {
            Service.GetProductRewardInfo(productId, callback, errorCallback);
        }

        public void ListRewardHashInfo(List<string> hashIds, Action<Dictionary<string, RewardInfoList>> callback, Action errorCallback = null)
        {
            Service.ListRewardHashInfo(hashIds, callback, errorCallback);
        }

        public void ShowInfoPopup(GIGacha gacha)
        {
            UIManager.Instance.ChangeState(UIStateConstants.GENERIC_INFO_POPUP_GACHA_WHEEL, gacha);
        }

        public void ShowInfoPopup(StoreProduct product)
        {
            UIManager.Instance.ChangeState(UIStateConstants.GENERIC_INFO_POPUP_STORE, product);
        }

        /// <summary>
        /// The info popup of the store product whose product game item has this id.
        /// </summary>
        public void ShowInfoPopup(string productId)
        {
            // Resolves the product game item by id, then the store's product for it, and reuses
            // the StoreProduct overload.
            var product = ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemById<GIBaseProduct>(productId);
            ShowInfoPopup(ServiceFactory.Instance.Resolve<StoreFacade>().GetStoreProduct(product));
        }

        public void ShowInfoPopup(PlayerItemAllianceEvent allianceEvent, Action claimCallback)
        {
            // The claim callback goes to the popup in its context together with the event item.
            UIManager.Instance.ChangeState(UIStateConstants.GENERIC_INFO_POPUP_ALLIANCE_CRATE,
                new AllianceCrateInfoPopupContext { PlayerItem = allianceEvent, ClaimCallback = claimCallback });
        }

        public void ShowInfoPopup(Func<bool> openInstantCrate, CrateDataInfo crate)
        {
            // Only the instant-open action is given here; the bank crate overload below also
            // carries the normal open action, bank data and matchmaking entry.
            UIManager.Instance.ChangeState(UIStateConstants.GENERIC_INFO_POPUP_CRATE,
                new CrateInfoPopupContext { OpenInstantCrate = openInstantCrate, CrateData = crate });
        }

        public void ShowInfoPopup(Func<bool> openCrate, Func<bool> openInstantCrate, CrateDataInfo crate, BankDataInfo bank, MatchmakingEntry entry)
        {
            UIManager.Instance.ChangeState(UIStateConstants.GENERIC_INFO_POPUP_BANK_CRATE,
                new BankCrateInfoPopupContext
                {
                    OpenCrate = openCrate,
                    OpenInstantCrate = openInstantCrate,
                    CrateData = crate,
                    BankData = bank,
                    MatchmakingEntry = entry
                });
        }

        public void ShowInfoPopup(MatchmakingEntry entry)
        {
            // The matchmaking entry itself is the popup's data, with no context wrapper.
            UIManager.Instance.ChangeState(UIStateConstants.GENERIC_INFO_POPUP_MATCHMAKING_CRATE, entry);
        }
    }
}
