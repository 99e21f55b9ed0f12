/*
 * Demotion screen. It listens for LeagueDemotionMessage from UI initialization until it is
 * destroyed, loads the new league's assets from each message, and shows content only once they are
 * loaded. Hiding the screen sends the UI to the leaderboards state.
 */
using Branevia.Messaging;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade.Leaderboards;
using Branevia.UI.Base;

namespace Branevia.Pepe.Business.UI.Leaderboards.Promotions
{
    public class LeagueDemotionViewModel : BaseLeagueChangingViewModel
    {
        public PropertyBinding<bool> ShowContent;

        public override void OnUiInitialized()
        {
            MessageRouter.AddListener<LeagueDemotionMessage>(OnLeagueDemotion);
        }

        public override void OnHide()
        {
            base.OnHide();
            
            //We always would like to redirect the player to leaderboards, from every leaderboard section
            UIManager.Instance.ChangeState("LEADERBOARDS");
        }

        private void OnDestroy()
        {
            // Removes the handler added in OnUiInitialized, so a destroyed view model receives no
            // further messages.
            MessageRouter.RemoveListener<LeagueDemotionMessage>(OnLeagueDemotion);
        }

        private void OnLeagueDemotion(LeagueDemotionMessage message)
        {
            LoadAssets(message.Info);
        }

        protected override void UpdateContentVisibility(bool assetLoaded)
        {
            ShowContent.Value = assetLoaded;
        }
    }
}
