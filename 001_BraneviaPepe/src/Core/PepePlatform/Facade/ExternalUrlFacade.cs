using Branevia.Pepe.Common.Util;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Facade
{
    /// <summary>
    /// Opens the game's pages outside the app, at the addresses of data/ExternalUrlsConfiguration.
    /// </summary>
    public class ExternalUrlFacade
    {
        private ExternalUrlsConfiguration _urls;

        private ExternalUrlsConfiguration Urls
        {
            get { return _urls ?? (_urls = Resources.Load<ExternalUrlsConfiguration>("data/ExternalUrlsConfiguration")); }
        }

        public void OpenTermsOfAndConditions()
        {
            Application.OpenURL(Urls.TermsOfAndConditions);
        }

        /// <summary>
        /// The store page of this platform (the address holds the platform's name).
        /// </summary>
        public void OpenPlatformStore()
        {
            Application.OpenURL(string.Format(Urls.PlatformStore, Application.platform.ToString().ToLowerInvariant()));
        }

        public void OpenFacebook()
        {
            Application.OpenURL(Urls.Facebook);
        }

        public void OpenTwitter()
        {
            Application.OpenURL(Urls.Twitter);
        }

        public void OpenInstagram()
        {
            Application.OpenURL(Urls.Instagram);
        }
    }
}
