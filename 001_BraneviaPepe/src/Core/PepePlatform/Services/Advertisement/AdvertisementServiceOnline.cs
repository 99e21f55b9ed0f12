/*
 * Claims the reward for a watched video ad from the server. GetVideoReward sends a ClaimAdRewards
 * request through the platform facade and, on error, retries once after a one-second delay. A
 * response is turned into item drop entities for the caller and then applied to the player
 * inventory cache.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.Advertisement {
    using System;
    using System.Collections.Generic;
    using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
    using Branevia.Util;
    using global::Pepe.Client.Services;
    using global::Pepe.Client.Services.Common.Model.Response;
    using global::Pepe.Client.Services.Service.Ads;
    using global::Pepe.Client.Services.Transport.Ads;

    public class AdvertisementServiceOnline : BaseAdvertisementService {
        /// <summary>
        /// Number of retries after the first attempt, so at most two requests are sent.
        /// </summary>
        private const byte _maxRetries = 1;

        public AdvertisementServiceOnline(ClientServices pParent) : base(pParent) { }

        public override void Initialize() {
            Status = EStatus.Ready;
        }

        #region Service Calls

        public override void GetVideoReward(Action<List<GIItemDropEntity>> onSuccess, Action onError) {
            RetrieveVideoReward(onSuccess, onError);
        }

        private void OnSuccess(TClaimAdRewardsResponse response, Action<List<GIItemDropEntity>> onSuccess,
                               Action onError) {
            // A null response or an empty item list counts as an error, so the caller gets either
            // a non-empty list or onError.
            if (response != null && response.ModifiedItems != null && response.ModifiedItems.Count > 0) {
                var items = new List<GIItemDropEntity>();
                for (int i = 0; i < response.ModifiedItems.Count; i++) {
                    items.Add(new GIItemDropEntity(response.ModifiedItems[i]));
                }

                onSuccess(items);
            } else {
                onError();
            }
        }

        private void RetrieveVideoReward(Action<List<GIItemDropEntity>> onSuccess, Action onError, byte retry = 0) {
            var request = new ClaimAdRewards(null, error => {
                // For example, the first call has retry 0; on error, 0 < 1, so after one second it
                // calls again with retry 1. A second error finds 1 >= 1 and calls onError.
                if (retry >= _maxRetries) {
                    onError();
                } else {
                    EventProxy.InvokeLater(1f, () => RetrieveVideoReward(onSuccess, onError, ++retry), false);
                }
            }, response => Callback(response, onSuccess, onError));

            PepePlatformFacade.Instance().MakeRequest(request);
        }
        #endregion

        #region Callback

        private void Callback(ParsedServiceResponse<TClaimAdRewardsResponse> response,
                              Action<List<GIItemDropEntity>> onSuccess, Action onError) {
            // The caller's callback runs before the inventory cache update, and the cache is
            // updated with the response even when OnSuccess reported an error.
            OnSuccess(response.ServiceResponse, onSuccess, onError);
            _parent.Get<IPlayerInventory>().CacheUpdate(response, true);
        }
        #endregion
    }
}
