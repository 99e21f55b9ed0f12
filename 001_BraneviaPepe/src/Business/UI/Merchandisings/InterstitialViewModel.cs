/*
 * Interstitial merchandising popup. A handled click closes it through Hide. AnimatorOutFinished
 * disables the popup layer and destroys the game object. Every disable reports the interstitial's
 * appearance to LiveOpsEventFacade.
 */
using Frictionless;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.LiveOpsEvents.Merchandisings;
using Branevia.UI.Base;

using Tracker = Branevia.Pepe.Core.PepePlatform.Facade.AnalyticsManager;

namespace Branevia.Pepe.Business.UI.Merchandisings
{
    public class InterstitialViewModel : MerchandisingViewModel
    {
        private void OnDisable()
        {
            // Also runs when the object is destroyed, since Unity disables a component before
            // destroying it.
            ConfirmInterstitialAppearance();
        }

        protected override bool HandleClick()
        {
            base.HandleClick();

            Close();

            // Returns true after closing, whatever the base handler decided.
            return true;
        }

        private void ConfirmInterstitialAppearance()
        {
            // _merchandising is cast with as, so a merchandising of another type is passed on as
            // null.
            ServiceFactory.Instance.Resolve<LiveOpsEventFacade>().ConfirmInterstitialAppearance(_merchandising as Interstitial);
        }

        public void Close()
        {
            Hide();
        }

        public void AnimatorOutFinished()
        {
            UIManager.Instance.DisableLayer((int)Branevia.Pepe.Common.Util.UI.eLayers.POPUP);
            Destroy(gameObject);
        }
    }
}
