using System;
using Branevia.Pepe.Business.UI;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Services.Account;
using Branevia.UI.Base;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Facade
{
    /// <summary>
    /// Help for the player: asking the game's support, and the terms and privacy screen.
    /// </summary>
    public class HelpFacade
    {
        /// <summary>
        /// Opens the support address; with includeAccountInfo the message names the player's
        /// account, which is left out for a player too young to share it.
        /// </summary>
        public void RequestSupport(bool includeAccountInfo = true)
        {
            string url = Resources.Load<ExternalUrlsConfiguration>("data/ExternalUrlsConfiguration").Support;
            if (includeAccountInfo)
            {
                url += "?subject=" + Uri.EscapeDataString("Support") +
                       "&body=" + Uri.EscapeDataString("Player: " + AccountSystem.Instance.Owner);
            }

            Application.OpenURL(url);
        }

        public void ShowTermsAndPrivacy()
        {
            UIManager.Instance.ChangeState(UIStateConstants.TERMS_PRIVACY);
        }
    }
}
