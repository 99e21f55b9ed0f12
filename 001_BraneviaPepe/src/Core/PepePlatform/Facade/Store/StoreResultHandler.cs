/*
 * Turns store purchase results into what the player sees. A successful purchase raises a
 * reward-drop message or opens a bought crate. A failure raises a single error notification
 * through the message router. Transaction failures are checked in order: server response, then
 * mobile purchase, then the finishing step, stopping at the first that reports a problem. A
 * CratePurchaseResult passed as result data is opened on success, or after a failure when the
 * error notification is closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade.Store;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.Recipes;
using Branevia.Pepe.Core.PepePlatform.Services.Store;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Facade.Store
{
    public class StoreResultHandler
    {
        /// <summary>
        /// Uses the first instant-open recipe whose ApplicableToHash contains the hash of the
        /// crate's item id; if none matches, null is passed to OpenShopCrate as the recipe.
        /// </summary>
        private void CratePurchaseCallback(CratePurchaseResult result)
        {
            GameItemFacade gameItemFacade = Frictionless.ServiceFactory.Instance.Resolve<GameItemFacade>();
            int hash = result.Crate.ItemId.GetHashCode();
            var openingRecipe = gameItemFacade.GetGameItemsByType<GIRecipeInstantOpenCrate>().FirstOrDefault(i => i.ApplicableToHash.Contains(hash));
            Frictionless.ServiceFactory.Instance.Resolve<CrateFacade>().OpenShopCrate(result.Crate, openingRecipe, null);
        }

        /// <summary>
        /// Builds the drop list from every purchased item, appends the log's rewarded items, and
        /// keys the message by the log id.
        /// </summary>
        private void StoreRewardsCallback(PurchaseConversionProductResult result)
        {
            var rewards = result.Log.PurchasedItems.Select(i => new GIItemDropEntity(i.ItemId, i.Amount, false)).ToList();
            rewards.AddRange(result.Log.RewardedItems);
            MessageRouter.RaiseMessage(new RewardDropMessage(result.Log.Id, rewards));
        }
        
        
        
        /// <summary>
        /// Reads the finishing step's log and keys the message by the product id, not the log id.
        /// </summary>
        private void StoreRewardsCallback(PurchaseTransactionResult result)
        {
            List<GIItemDropEntity> lst = result.ServiceFinishResult.Log.PurchasedItems
                .Select(i => new GIItemDropEntity(i.ItemId, i.Amount, false)).ToList();
            lst.AddRange(result.ServiceFinishResult.Log.RewardedItems);
            MessageRouter.RaiseMessage(new RewardDropMessage(result.Product.Id, lst));
        }

        /// <summary>
        /// Gives no close callback for anything but a CratePurchaseResult; for a crate, closing the
        /// notification opens it.
        /// </summary>
        private Action CreateResultDataCallback(object resultData)
        {
            Action callback = null;
            if (resultData is CratePurchaseResult)
            {
                callback = () =>
                {
                    CratePurchaseCallback(resultData as CratePurchaseResult);
                };
            }
            return callback;
        }
        
        /// <summary>
        /// Warnings use the Message behaviour and Warning severity; everything else is shown as an
        /// unavailable-product error.
        /// </summary>
        private void NotifyMessage(string message, bool isWarning = false, object resultData = null)
        {
            var closeCallback = CreateResultDataCallback(resultData);

            var notification = new ErrorNotificationMessage
            {
                Behaviour = isWarning ? EErrorBehaviour.Message : EErrorBehaviour.StoreProductUnavailable,
                Code = -1,
                Message = message,
                Severity = isWarning ? EErrorSeverity.Warning : EErrorSeverity.Error,
                ReturnToCityBuilder = false,
                OnCloseCallback = closeCallback
            };

            MessageRouter.RaiseMessage(notification);
        }
        
        /// <summary>
        /// Success only pays out rewards; on failure at most one notification is raised, by the
        /// first step that reports one.
        /// </summary>
        public void HandleTransactionResult(PurchaseTransactionResult result)
        {
            if (result.Success)
            {
                StoreRewardsCallback(result);
                return;
            }
            
            // A null or failed service result returns true, so the later steps are not inspected.
            if(NotifyTransactionResult(result.ServiceResult))
                return;
            
            if(NotifyIapResult(result.MobilePurchaseResult))
                return;
            
            // Last in the chain, so its return value gates nothing and is ignored.
            NotifyTransactionResult(result.ServiceFinishResult);
        }

        /// <summary>
        /// The generic server code takes priority over the purchase result code: GenericCode 5
        /// yields "Generic server error: 5" whatever Code holds. A successful result leaves the
        /// message empty and returns false.
        /// </summary>
        private bool NotifyTransactionResult(PurchaseTransactionProductResult result)
        {
            string message = String.Empty;
            
            if (result == null)
            {
                message = "store_service_response_null";
            }
            else if (!result.Success)
            {
                if (result.GenericCode != 0)
                {
                    message = $"Generic server error: {result.GenericCode}";
                }
                else if (result.Code != EPurchaseProductResultCode.Success)
                {
                    message = EPurchaseProductResultCodeUtils.GetErrorMessageKey(result.Code);
                }
                else
                {
                    message = "store_error_unknown";
                }
            }
            
            // An empty message means nothing to report; the return value tells the caller whether
            // a notification was raised.
            bool hasMessage = !string.IsNullOrEmpty(message);
            if (hasMessage)
            {
                EErrorBehaviour behavior = result != null && result.Success ? EErrorBehaviour.Message : EErrorBehaviour.StoreProductUnavailable;
                NotifyMessage(behavior, message);
            }

            return hasMessage;
        }
        
        
        /// <summary>
        /// Any unsuccessful purchase counts as handled; the notification it may raise has no
        /// message text, only the unavailable-product behaviour.
        /// </summary>
        private bool NotifyIapResult(MobilePurchase mobilePurchase)
        {
            bool handled = !mobilePurchase.Success;
            // A cancellation by the user shows no error, but ends the chain as a failed purchase
            // does: no finishing step ran for either.
            if (!mobilePurchase.Success && !mobilePurchase.UserCanceled)
            {
                NotifyMessage(EErrorBehaviour.StoreProductUnavailable);
            }

            return handled;
        }
        
        /// <summary>
        /// On success, a CratePurchaseResult in resultData is opened instead of raising the reward
        /// drop, and false is returned. Failures take the generic code first, then the result code,
        /// then the unknown-error key, and return true.
        /// </summary>
        public bool HandleConversionResult(PurchaseConversionProductResult result, object resultData)
        {
            string message = String.Empty;
            
            if (result == null)
            {
                message = "store_service_response_null";
            }
            else if (result.Success)
            {
                if (resultData is CratePurchaseResult)
                {
                    CratePurchaseCallback(resultData as CratePurchaseResult);
                }
                else
                {
                    StoreRewardsCallback(result);
                }
            }
            else if (result.GenericCode != 0)
            {
                message = $"Generic server error: {result.GenericCode}";
            }
            else if (result.Code != EPurchaseProductResultCode.Success)
            {
                message = EPurchaseProductResultCodeUtils.GetErrorMessageKey(result.Code);
            }
            else
            {
                message = "store_error_unknown";
            }
            
            bool hasMessage = !string.IsNullOrEmpty(message);
            if (hasMessage)
            {
                bool isSuccess = result != null && result.Success;
                EErrorBehaviour behavior = isSuccess ? EErrorBehaviour.Message : EErrorBehaviour.StoreProductUnavailable;
                // Passing resultData lets a crate carried there be opened when the failure
                // notification is closed.
                NotifyMessage(behavior, message, resultData);
            }

            return hasMessage;
        }

        /// <summary>
        /// Every notification raised here uses code -1 and Error severity and does not return to
        /// the city builder; only behaviour, text and close callback vary.
        /// </summary>
        private void NotifyMessage(EErrorBehaviour behaviour, string message = null, object resultData = null)
        {
            var closeCallback = CreateResultDataCallback(resultData);

            var notification = new ErrorNotificationMessage
            {
                Behaviour = behaviour,
                Code = -1,
                Message = message,
                Severity = EErrorSeverity.Error,
                ReturnToCityBuilder = false,
                OnCloseCallback = closeCallback
            };

            MessageRouter.RaiseMessage(notification);
        }
    }
}
