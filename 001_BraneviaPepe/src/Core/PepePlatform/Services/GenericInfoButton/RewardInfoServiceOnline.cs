/*
 * Fetches reward information from the server for single rewards, gacha rewards, products, lists of
 * reward ids and lists of hash ids. Each API call builds a Thrift request and wraps it in a
 * service request. The wrapper carries a success lambda, the shared error handler and the
 * inventory's cache update callback, and goes to the platform facade with false as the second
 * argument. Success handlers turn Thrift TRewardInfo values into RewardInfoList objects for the
 * caller's callback, and do nothing when that callback is null. Failures log a warning, report a
 * critical error through the service error factory, and then call the caller's error callback when
 * one was given. Initialize must run before any API call, because it resolves the inventory whose
 * callback every request uses.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Facade.GenericInfoButton;
using Pepe.Client.Services;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Service.InfoButton;
using Pepe.Client.Services.Service.InfoButton.Hash;
using UnityEngine;
using Branevia.Pepe.Core.PepePlatform.Errors;

namespace Branevia.Pepe.Core.PepePlatform.Services.GenericInfoButton
{
    using Thrift.Collections;
    using global::Pepe.Client.Services.Transport.InfoButton;
    using global::Pepe.Client.Services.Transport.InfoButton.Hash;

    public sealed class RewardInfoServiceOnline : BaseRewardInfoService
    {
        #region VARS
        /// <summary>
        /// Resolved in Initialize. Every request passes its CacheUpdateCallback.
        /// </summary>
        private IPlayerInventory _inventory;
        /// <summary>
        /// Replaced with a new set on every list call and filled from the ids, so duplicate ids
        /// collapse into one entry.
        /// </summary>
        private THashSet<string> _rewardIdList;
        /// <summary>
        /// The set for hash ids, replaced with a new set on each ListRewardHashInfo call just like
        /// _rewardIdList.
        /// </summary>
        private THashSet<string> _hashIdList;
        #endregion

        #region LIFE_CYCLE
        public RewardInfoServiceOnline(ClientServices pParent) : base(pParent) { }

        public override void Initialize()
        {
            // The service becomes Ready at once, before any request is sent.
            Status = EStatus.Ready;
            _inventory = _parent.Get<IPlayerInventory>();
            _rewardIdList = new THashSet<string>();
            _hashIdList = new THashSet<string>();

        }

        public override void AfterInitialize()
        {
        }
        #endregion

        #region API

        /// <summary>
        /// The result is keyed by the rewardId passed in, not by an id read from the response.
        /// </summary>
        public override void GetRewardInfo(string rewardId, Action<RewardInfoList> callback, Action errorCallback = null)
        {
            TGetRewardInfoRequest request = new TGetRewardInfoRequest();
            request.RewardIdentifier = rewardId;
            var serviceRequest = new GetRewardInfo(request, (response) => {
                OnGetRewardSuccess(rewardId, response.Info, callback);
            }, OnError(errorCallback), _inventory.CacheUpdateCallback);

            PepePlatformFacade.Instance().MakeRequest(serviceRequest, false);
        }

        public override void ListRewardInfo(List<string> rewardIds, Action<List<RewardInfoList>> callback, Action errorCallback = null)
        {
            // The request holds a reference to this set, so each list call builds a new one and
            // earlier requests keep their own ids.
            _rewardIdList = new THashSet<string>();
            for (int i = 0, count = rewardIds.Count; i < count; i++)
            {
                _rewardIdList.Add(rewardIds[i]);
            }

            TListRewardInfoRequest request = new TListRewardInfoRequest();
            request.RewardIdentifiers = _rewardIdList;

            var serviceRequest = new ListRewardInfo(request, (response) => {
                OnListRewardSuccess(response.InfoList, callback);
            }, OnError(errorCallback), _inventory.CacheUpdateCallback);

            PepePlatformFacade.Instance().MakeRequest(serviceRequest, false);
        }

        public override void ListRewardHashInfo(List<string> hashIds, Action<Dictionary<string, RewardInfoList>> callback, Action errorCallback = null)
        {
            // Duplicates collapse here as well: hash ids a, b, a go out as a two-entry set.
            _hashIdList = new THashSet<string>();
            for (int i = 0, count = hashIds.Count; i < count; i++)
            {
                _hashIdList.Add(hashIds[i]);
            }

            TListHashInfoRequest request = new TListHashInfoRequest();
            request.HashIdentifiers = _hashIdList;

            var serviceRequest = new ListHashInfo(request, (response) => {
                OnListRewardHashSuccess(response.HashInfoMap, callback);
            }, OnError(errorCallback), _inventory.CacheUpdateCallback);
            PepePlatformFacade.Instance().MakeRequest(serviceRequest, false);
        }

        /// <summary>
        /// Uses the same request type as GetRewardInfo but sends it as GetGachaRewardInfo. The
        /// result is keyed by rewardId.
        /// </summary>
        public override void GetGachaRewardInfo(string rewardId, Action<RewardInfoList> callback, Action errorCallback = null)
        {
            TGetRewardInfoRequest request = new TGetRewardInfoRequest();
            request.RewardIdentifier = rewardId;
            var serviceRequest = new GetGachaRewardInfo(request, (response) => {
                OnGetRewardSuccess(rewardId, response.Info, callback);
            }, OnError(errorCallback), _inventory.CacheUpdateCallback);

            PepePlatformFacade.Instance().MakeRequest(serviceRequest, false);
        }

        /// <summary>
        /// The result carries the productId as its id, so this callback sees a product id where the
        /// other calls give a reward id.
        /// </summary>
        public override void GetProductRewardInfo(string productId, Action<RewardInfoList> callback, Action errorCallback = null)
        {
            var request = new TGetProductRewardInfoRequest();
            request.ProductIdentifier = productId;

            var serviceRequest = new GetProductRewardInfo(request, (response) => {
                OnGetRewardSuccess(productId, response.Info, callback);
            }, OnError(errorCallback), _inventory.CacheUpdateCallback);

            PepePlatformFacade.Instance().MakeRequest(serviceRequest, false);
        }
        #endregion

        #region EVENTS
        /// <summary>
        /// Builds one RewardInfoList per response entry, in the server's order, each keyed by that
        /// entry's RewardId. An empty response gives an empty list. With a null callback the
        /// response is dropped unconverted.
        /// </summary>
        private void OnListRewardSuccess(List<TRewardInfo> info, System.Action<List<RewardInfoList>> callback)
        {
            if (callback != null)
            {
                var count = info.Count;
                var list = new List<RewardInfoList>(count);
                for (int i = 0; i < count; i++)
                {
                    list.Add(new RewardInfoList(info[i].RewardId, info[i]));
                }

                callback.Invoke(list);
            }
        }

        /// <summary>
        /// Keeps the server's hash keys as the dictionary keys. Each value's own id is the
        /// TRewardInfo RewardId, not the hash.
        /// </summary>
        private static void OnListRewardHashSuccess(Dictionary<string, TRewardInfo> thriftHashInfoMap, Action<Dictionary<string, RewardInfoList>> callback)
        {
            if (callback != null)
            {
                var map = new Dictionary<string, RewardInfoList>(thriftHashInfoMap.Count);
                foreach (var pair in thriftHashInfoMap)
                {
                    TRewardInfo thriftInfo = pair.Value;
                    map.Add(pair.Key, new RewardInfoList(thriftInfo.RewardId, thriftInfo));
                }

                callback.Invoke(map);
            }
        }

        /// <summary>
        /// Wraps a single response under the id the caller supplied.
        /// </summary>
        private void OnGetRewardSuccess(string id, TRewardInfo info, System.Action<RewardInfoList> callback)
        {
            if (callback != null)
            {
                RewardInfoList list = new RewardInfoList(id, info);
                callback.Invoke(list);
            }

        }

        /// <summary>
        /// The log text uses the custom error type when there is one, otherwise the numeric code.
        /// The response is then mapped to a RewardInfo-group service error and reported as
        /// critical.
        /// </summary>
        private void OnError(ErrorResponse response)
        {
            string errorMessage = response.customError != null ? response.customError.Type.ToString() : response.Code.ToString();
            Debug.LogWarning($"[RewardInfo Error]: {errorMessage}");
            var errorToNotify = ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.RewardInfo, response);
            NotifyCriticalError(errorToNotify);
        }

        /// <summary>
        /// A call's failure: OnError, then the caller's errorCallback, when it gave one.
        /// </summary>
        private Action<ErrorResponse> OnError(Action errorCallback)
        {
            // Each request gets its own closure over errorCallback. With a null errorCallback, the
            // warning and the critical error report still happen.
            return response =>
            {
                OnError(response);
                if (errorCallback != null)
                {
                    errorCallback();
                }
            };
        }

        #endregion
    }
}
