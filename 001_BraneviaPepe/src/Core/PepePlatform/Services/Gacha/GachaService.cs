/*
 * Sends open-gacha requests to the platform and turns the asynchronous reply into a
 * GachaDropMessage for whatever is attached to GachaDropListeners. Initialize must run before any
 * reply arrives, because it fetches the player inventory that the success path updates; it also
 * times itself so that AfterInitialize can report the duration to analytics. OpenGacha only queues
 * the request, and the outcome reaches callers through GachaResponseCallback or
 * GachaErrorCallback. On success the first item drop is broadcast, the inventory cache is
 * refreshed and leaderboard deltas are dispatched. On failure listeners get an unsuccessful
 * message and a critical error is raised.
 */
using System;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Core.PepePlatform.Errors;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.EventLeaderboard;
using Pepe.Client.Services;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Service.Recipe;
using Pepe.Client.Services.Service.Recipe.Gacha;
using Pepe.Client.Services.Transport.Data.Utils;
using Pepe.Client.Services.Transport.Recipe.Gacha;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Services.Gacha
{
    internal class GachaService : IGacha
    {
        private IPlayerInventory _inventory;
        /// <summary>
        /// Elapsed time of Initialize, which stays at zero if AfterInitialize reports before
        /// Initialize has run.
        /// </summary>
        private TimeSpan _initializeTime;

        public GachaService(ClientServices pParent) : base(pParent)
        {
        }

        public override void Initialize()
        {
            DateTime start = DateTime.Now;
            _inventory = _parent.Get<IPlayerInventory>();
            Status = EStatus.Ready;
            _initializeTime = DateTime.Now - start;
        }

        public override void AfterInitialize()
        {
            AnalyticsInitComplete = true;
            AnalyticsInitSuccess = true;
            AnalyticsManager.Instance.AddGachaServiceInitialization(AnalyticsInitSuccess, (long)_initializeTime.TotalMilliseconds, DateTime.Now.Millisecond);
        }

        public override bool OpenGacha(string gachaId, string recipeId)
        {
            ProcessOpenGachaRecipe openRequest = new ProcessOpenGachaRecipe(
                new TOpenGachaRecipeRequest
                {
                    GachaId = gachaId,
                    RecipeId = recipeId
                },
                null,
                GachaErrorCallback,
                GachaResponseCallback
            );
            PepePlatformFacade.Instance().MakeRequest(openRequest, false);
            // Returns true once the request is handed off, even though the request may still fail
            // later; failures arrive only through GachaErrorCallback.
            return true;
        }

        private void GachaErrorCallback(ErrorResponse obj)
        {
            // Listeners hear of the failure before the critical error is raised.
            if (GachaDropListeners != null)
            {
                GachaDropListeners(new GachaDropMessage(false));
            }
            NotifyCriticalError(ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.Gacha, obj));
        }

        private void GachaResponseCallback(ParsedServiceResponse<TOpenGachaRecipeResponse> openGachaRecipeResponse)
        {
            if (GachaDropListeners != null)
            {
                // Only the first drop is reported, and with no drops at all listeners receive
                // nothing, not even a failure message.
                TItemDrop drop = openGachaRecipeResponse.ServiceResponse.ItemDrops.FirstOrDefault();
                if (drop != null)
                {
                    GachaDropListeners(new GachaDropMessage(true)
                    {
                        Index = openGachaRecipeResponse.ServiceResponse.WedgeIndex,
                        ItemId = drop.ItemId,
                        Amount = drop.Amount,
                        IsSpecialDrop = drop.IsSpecial,
                        ModifiedPlayerItemIds = openGachaRecipeResponse.ServiceResponse.ModifiedPlayerItemIds
                    });
                }
            }

            // The cache update and the leaderboard dispatch run whether or not any listener is
            // attached and whether or not a drop was found.
            _inventory.CacheUpdateCallback(openGachaRecipeResponse);
            EventLeaderboardDeltaDispatcher.Instance.Dispatch(openGachaRecipeResponse.EventLeaderboardsDeltas);
        }
    }
}
