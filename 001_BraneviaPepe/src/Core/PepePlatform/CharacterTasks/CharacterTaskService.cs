/*
 * Sends start, claim and instant-claim requests for character tasks to the platform facade and
 * reports results back through caller-supplied callbacks. Each public request method builds a
 * transport request, wraps it in a service object with error and response-parsing callbacks, and
 * hands it to facade.Instance().MakeRequest. Every error path calls the caller's onError first and
 * then raises a critical error from the CharacterTask error group. Claim and speed-up share one
 * parse handler, which updates the inventory cache, dispatches leaderboard deltas, converts item
 * drops and asks the inventory to refresh the character's tasks. Initialize measures its own
 * duration, and AfterInitialize reports that duration to analytics, so Initialize must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.CharacterTasks;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Core.PepePlatform.Errors;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.EventLeaderboard;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Pepe.Client.Services;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Service.Mission.Action;
using Pepe.Client.Services.Service.Recipe.Mission.Action;
using Pepe.Client.Services.Transport.Mission.V1.Action;
using Pepe.Client.Services.Transport.Recipe;
using Pepe.Client.Services.Transport.Recipe.Mission.Action;
using facade = Pepe.Client.Services.PepePlatformFacade;

namespace Branevia.Pepe.Core.PepePlatform.CharacterTasks
{
    public class CharacterTaskService : IClientSubService
    {
        /// <summary>
        /// Written by Initialize and read by AfterInitialize; it stays zero if AfterInitialize runs
        /// before Initialize.
        /// </summary>
        TimeSpan _initializeTime;
        public CharacterTaskService(ClientServices parent) : base(parent)
        {

        }

        public override void Initialize()
        {
            // The measured span covers only the status assignment, so the reported duration is
            // normally close to zero milliseconds.
            DateTime start = DateTime.Now;
            this.Status = EStatus.Ready;
            _initializeTime = DateTime.Now - start;
        }

        public override void AfterInitialize()
        {
            // Both flags are set to true on every call, so analytics always records a successful
            // initialization.
            AnalyticsInitComplete = true;
            AnalyticsInitSuccess = true;
            // The timestamp is only the millisecond component (0-999) of the current time, so it
            // wraps every second.
            AnalyticsManager.Instance.AddOnlineMissionServiceInitialization(AnalyticsInitSuccess, (long)_initializeTime.TotalMilliseconds, DateTime.Now.Millisecond);
        }
        public void StartCharacterTask(string characterPlayerItemId, string actionId, Action onSuccess, Action onError)
        {
            var request = new TStartActionRequest
            {
                PlayerCharacterId = characterPlayerItemId,
                ActionId = actionId
            };
            // The fourth callback receives the parsed response and updates the inventory cache;
            // the success callback only signals completion and carries no data to the caller.
            var service = new StartAction(request, (response) =>
            {
                onSuccess();
            }, (errorResponse) =>
            {
                // The caller's onError runs before the critical error is raised, so caller cleanup
                // happens before any error display.
                onError();
                ShowErrorResponse(errorResponse);
            }, response =>
            {
                _parent.Get<IPlayerInventory>().CacheUpdateCallback(response);
            });
            facade.Instance().MakeRequest(service);
        }

        void ShowErrorResponse(ErrorResponse response)
        {
            NotifyCriticalError(ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.CharacterTask, response));
        }

        public void ClaimCharacterTask(CharacterTask characterTask, string recipeId, Action<List<GIItemDropEntity>> callback, Action onError)
        {
            // If PlayerItemActionId does not resolve to a PlayerItemAction, no request is sent and
            // neither callback nor onError is invoked.
            PlayerItemAction itemAction = _parent.Get<IPlayerInventory>().GetItemByPlayerItemId(characterTask.PlayerItemActionId) as PlayerItemAction;
            if (itemAction != null)
            {
                TClaimActionRecipeRequest claimMissionRequest = new TClaimActionRecipeRequest
                {
                    PlayerActionId = characterTask.PlayerItemActionId,
                    RecipeId = recipeId,
                };
                // The success callback is null, so results reach the caller only through the parse
                // callback below.
                var service = new ProcessClaimActionRecipe(claimMissionRequest, null, (errorResponse) =>
                {
                    onError();
                    ShowErrorResponse(errorResponse);
                }, parsedResponse => OnParseClaimPlayerActionResponse(parsedResponse, characterTask, callback));
                facade.Instance().MakeRequest(service);
            }
        }
        /// <summary>
        /// Handles a parsed claim response in a fixed order: update the inventory cache, dispatch
        /// leaderboard deltas, convert the drops, request a task refresh, and then invoke the
        /// callback.
        /// </summary>
        private void OnParseClaimPlayerActionResponse(ParsedServiceResponse<TProcessRecipeResponse> response, CharacterTask characterTask, Action<List<GIItemDropEntity>> callback)
        {
            _parent.Get<IPlayerInventory>().CacheUpdateCallback(response);
            EventLeaderboardDeltaDispatcher.Instance.Dispatch(response.EventLeaderboardsDeltas);
            var dropList = response.ServiceResponse.ItemDrops;
            // The list is pre-sized to the drop count and keeps the server's order; for example,
            // three drops yield three entities in the same order.
            var gIDropList = new List<GIItemDropEntity>(dropList.Count);
            for (int i = 0; i < dropList.Count; i++)
            {
                gIDropList.Add(new GIItemDropEntity(dropList[i]));
            }
            // The refresh is requested before the callback fires, so the caller is notified after
            // the refresh has been requested.
            _parent.Get<IPlayerInventory>().RequestCharacterTasks(characterTask.CharacterId);
            // The callback may be null; the drops are then discarded after the cache update.
            callback?.Invoke(gIDropList);
        }
        /// <summary>
        /// Follows the same path as ClaimCharacterTask but sends an instant-claim request, and it
        /// also sends nothing when the action item cannot be found.
        /// </summary>
        public void SpeedUpCharacterTask(CharacterTask characterTask, string recipeId, Action<List<GIItemDropEntity>> callback, Action onError)
        {
            PlayerItemAction itemAction = _parent.Get<IPlayerInventory>().GetItemByPlayerItemId(characterTask.PlayerItemActionId) as PlayerItemAction;
            if (itemAction != null)
            {
                TInstantClaimActionRecipeRequest claimMissionRequest = new TInstantClaimActionRecipeRequest
                {
                    PlayerActionId = characterTask.PlayerItemActionId,
                    RecipeId = recipeId,
                };
                var service = new ProcessInstantClaimActionRecipe(claimMissionRequest, null, (errorResponse) =>
                {
                    onError();
                    ShowErrorResponse(errorResponse);
                }, parsedResponse => OnParseClaimPlayerActionResponse(parsedResponse, characterTask, callback));
                facade.Instance().MakeRequest(service);
            }
        }

        /// <summary>
        /// Delegates directly to the inventory, which is also the call the claim paths use to
        /// refresh a character's tasks.
        /// </summary>
        public void RequestCharacterTasks(string characterId)
        {
            _parent.Get<IPlayerInventory>().RequestCharacterTasks(characterId);
        }
    }
}
