/*
 * Holds the endpoints and naming of the selected deployment environment as a process-wide
 * instance. Reading Instance before any configuration has been set builds one from the environment
 * selector's entry with the "default" prefix; SetNewConfiguration replaces the instance later.
 * Values are copied from an EnvironmentInfo at construction, so callers holding an earlier
 * instance keep its values after a replacement.
 */
using Branevia.Pepe.Common.Util.EnvironmentSelector;
using Branevia.Pepe.Common.Util.EnvironmentSelector.Data;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.Manager.Data
{
    /// <summary>
    /// This implementation adds support for different deployment targets
    /// </summary>
    public class PepeServiceConfiguration
    {
        private static PepeServiceConfiguration _instance;

        public static PepeServiceConfiguration Instance
        {
            get
            {
                // Lazy creation: the default configuration is built only on a read that finds no
                // instance.
                if (_instance != null)
                {
                    return _instance;
                }

                // If no configuration was set, create a default environment
                _instance = GetDefaultConfiguration();
                return _instance;
            }
        }
        
        public string EnvironmentName { get; private set; }

        public string APIEndpoint { get; private set; }

        public string CheatAPIEndpoint { get; private set; }

        public string EnvironmentPrefix { get; private set; }

        public PepeServiceConfiguration(EnvironmentInfo environmentInfo)
        {
            if (environmentInfo == null)
            {
                // In the editor a missing environment is replaced by an empty EnvironmentInfo,
                // logged as an error, so play mode can start.
                if (Application.isEditor)
                {
                    Debug.LogError("[PepeServiceConfiguration] Creating empty environment info to enable playing from the editor because none was set. If this is not intended for you, please review your configuration usage.");
                    environmentInfo = new EnvironmentInfo();
                }
            }

            EnvironmentName = environmentInfo.EnvironmentName;
            EnvironmentPrefix = environmentInfo.EnvironmentPrefix;
            APIEndpoint = environmentInfo.EnvironmentApiEndpoint;
            CheatAPIEndpoint = environmentInfo.EnvironmentCheatApiEndpoint;
        }

        internal static void SetNewConfiguration(EnvironmentInfo environmentInfo)
        {
            _instance = new PepeServiceConfiguration(environmentInfo);
        }

        internal static PepeServiceConfiguration GetDefaultConfiguration()
        {
            var environmentSelector = ServiceFactory.Instance.Resolve<EnvironmentSelectorService>();

            // Requires EnvironmentSelectorService to be registered in the service factory before
            // the first read of Instance.
            return new PepeServiceConfiguration(environmentSelector.GetEnvironmentByPrefix("default"));
        }
    }
}
