/*
 * Builds the list of environments from text assets in two Resources folders, finds entries by
 * prefix or name, and can build a one-off entry from a URL. The constructor loads the default
 * folder before the feature folder. Lookups return the first match, so a prefix or name found in
 * both folders resolves to the default entry.
 */
#region Imports

using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Common.Util.EnvironmentSelector.Data;
using UnityEngine;

#endregion

namespace Branevia.Pepe.Common.Util.EnvironmentSelector
{
    public class EnvironmentSelectorService
    {
        #region Private data

        private readonly List<EnvironmentInfo> _environments;

        #endregion

        #region Constructors

        public EnvironmentSelectorService()
        {
            _environments = new List<EnvironmentInfo>();

            InitializeEnvironments("data/Environments/default");
            InitializeEnvironments("data/Environments/feature");
        }

        #endregion

        #region Public methods

        public List<EnvironmentInfo> GetEnvironments()
        {
            // Returns the stored list itself, so changes a caller makes to it also change what the
            // lookups see.
            return _environments;
        }

        public EnvironmentInfo GetEnvironmentByPrefix(string prefix)
        {
            return _environments.FirstOrDefault(environment => string.Equals(prefix, environment.EnvironmentPrefix));
        }

        public EnvironmentInfo GetEnvironmentByName(string environmentName)
        {
            return _environments.FirstOrDefault(environment => string.Equals(environmentName, environment.EnvironmentName));
        }

        public EnvironmentInfo GetEnvironmentByUrl(string url)
        {
            // The result is not added to the list. Example: "localhost:8080/v1" gives the prefix
            // "localhost8080v1" once slashes, dots and colons are dropped. url must not be null,
            // since Replace is called on it.
            return new EnvironmentInfo
            {
                EnvironmentApiEndpoint = url,
                EnvironmentCheatApiEndpoint = url + "/cheat",
                EnvironmentName = url,
                EnvironmentPrefix = url.Replace("/", string.Empty).Replace(".", string.Empty).Replace(":", string.Empty)
            };
        }

        #endregion

        #region Private methods

        private void InitializeEnvironments(string environmentsPath)
        {
            TextAsset[] environments = Resources.LoadAll<TextAsset>(environmentsPath);
            foreach (var env in environments)
            {
                EnvironmentInfo info = InitializeEnvironment(env.name, env.text);
                if (info == null) continue;
                _environments.Add(info);
            }
        }

        /// <summary>
        /// The asset name becomes the prefix, the first line the name, and the second line the API
        /// endpoint. Further lines are ignored, and the cheat endpoint stays null. Empty or
        /// single-line assets yield null and are skipped.
        /// </summary>
        private static EnvironmentInfo InitializeEnvironment(string envPrefix, string envData)
        {
            if (string.IsNullOrEmpty(envData)) return null;

            var data = envData.Split('\n');

            if (data.Length <= 1) return null;

            return new EnvironmentInfo
            {
                EnvironmentName = data[0],
                EnvironmentPrefix = envPrefix,
                EnvironmentApiEndpoint = data[1]
            };
        }

        #endregion
    }
}
