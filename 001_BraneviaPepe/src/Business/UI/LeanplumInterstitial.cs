/*
 * Maps gameplay moments to fixed trigger names and sends each one as a custom event through
 * CymetecPlatform, with optional key-value data. Callers pass a LeanplumInterstitialTrigger to
 * Trigger. Trigger drops the event while the tutorial is not completed, and otherwise converts the
 * enum with ToLeanplunTrigger and tracks it. TriggerIapPurchase is a shortcut that attaches a
 * transaction id under the iap-unique-id key.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Frictionless;
using Cymetec;

namespace Branevia.Pepe.Business.UI
{
    public static class LeanplumInterstitial
    {
        /// <summary>
        /// Each member has a matching case in ToLeanplunTrigger; a member with no case there is
        /// sent under an empty event name.
        /// </summary>
        public enum LeanplumInterstitialTrigger
        {
            EnterCityBuilder,
            DailyGoalsCompleted,
            OpenStore,
            OpenGemStore,
            PlayerLevelUp,
            TransactionProductPurchaseSuccess,
            ConversionProductPurchaseSuccess,
            PvpBattleLost,
            PvpBattleWon,
            PveBattleLost,
            PveBattleWon,
            InsufficientGem,
            CrateAssigned,
            CrateStolen,
            HomeScreen
        }

        private static string ToLeanplunTrigger(LeanplumInterstitialTrigger trigger)
        {
            // Stays empty for any value that has no case below, for example an integer cast to the
            // enum.
            string result = string.Empty;

            switch (trigger)
            {
                case LeanplumInterstitialTrigger.HomeScreen:
                    result = "trigger-enter-home";
                    break;
                case LeanplumInterstitialTrigger.EnterCityBuilder:
                    result = "trigger-enter-city-builder";
                    break;
                case LeanplumInterstitialTrigger.DailyGoalsCompleted:
                    result = "trigger-daily-goal-completed";
                    break;
                case LeanplumInterstitialTrigger.OpenStore:
                    result = "trigger-open-store";
                    break;
                case LeanplumInterstitialTrigger.OpenGemStore:
                    result = "trigger-open-gem-store";
                    break;
                case LeanplumInterstitialTrigger.PlayerLevelUp:
                    result = "trigger-level-up";
                    break;
                case LeanplumInterstitialTrigger.TransactionProductPurchaseSuccess:
                    result = "trigger-iap-purchase";
                    break;
                case LeanplumInterstitialTrigger.ConversionProductPurchaseSuccess:
                    result = "trigger-cp-purchase";
                    break;
                case LeanplumInterstitialTrigger.PvpBattleLost:
                    result = "trigger-pvp-battle-lost";
                    break;
                case LeanplumInterstitialTrigger.PvpBattleWon:
                    result = "trigger-pvp-battle-won";
                    break;
                case LeanplumInterstitialTrigger.PveBattleLost:
                    result = "trigger-pve-battle-lost";
                    break;
                case LeanplumInterstitialTrigger.PveBattleWon:
                    result = "trigger-pve-battle-won";
                    break;
                case LeanplumInterstitialTrigger.InsufficientGem:
                    result = "trigger-insufficient-gem";
                    break;
                case LeanplumInterstitialTrigger.CrateAssigned:
                    result = "trigger-crate-assigned";
                    break;
                case LeanplumInterstitialTrigger.CrateStolen:
                    result = "trigger-crate-stolen";
                    break;
            }

            return result;
        }

        public static void TriggerIapPurchase(string transactionId)
        {
            var data = new Dictionary<string, object> { { "iap-unique-id", transactionId } };
            // Goes through the same tutorial check as any other trigger, so purchases made before
            // the tutorial is completed send no event.
            Trigger(LeanplumInterstitialTrigger.TransactionProductPurchaseSuccess, data);
        }

        public static void Trigger(LeanplumInterstitialTrigger trigger, Dictionary<string, object> data = null)
        {
            var tutorialFacade = ServiceFactory.Instance.Resolve<TutorialFacade>();
            // The TutorialFacade is resolved on every call and used without a null check. No
            // trigger of any kind is sent until the tutorial reports completed.
            if (!tutorialFacade.IsTutorialCompleted())
            {
                return;
            }
            
            var triggerValue = ToLeanplunTrigger(trigger);

            // data is passed on as given and is null when the caller supplied none.
            CymetecPlatform.Instance.TrackCustomEvent(triggerValue, data);
        }
    }
}
