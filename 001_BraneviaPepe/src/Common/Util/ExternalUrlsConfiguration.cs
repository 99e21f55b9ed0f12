/*
 * ScriptableObject holding the external links the game opens. The values here are only defaults
 * for a new asset; values saved in the asset replace them.
 */
using UnityEngine;

namespace Branevia.Pepe.Common.Util
{
    public class ExternalUrlsConfiguration : ScriptableObject
    {
        public string TermsOfAndConditions = "http://studio.example/tos.html";

        public string PrivacyPolicy = "http://studio.example/privacy.html";

        /// <summary>
        /// The {0} placeholder has to be filled with string.Format before the link is used.
        /// </summary>
        public string PlatformStore = "http://store.{0}.gameapi.example";

        public string Facebook = "https://www.facebook.com/ExampleGame/";
        public string Twitter = "https://twitter.com/examplegame";
        public string Instagram = "https://www.instagram.com/examplegame/";

        /// <summary>
        /// Where the player asks for help.
        /// </summary>
        public string Support = "mailto:support@studio.example";
    }
}
