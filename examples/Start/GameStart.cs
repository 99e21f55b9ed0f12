using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using Branevia.Messaging;
using Branevia.Pepe.Business.Loading;
using Branevia.Pepe.Business.Management;
using Branevia.Pepe.Business.Manager.Data;
using Branevia.Pepe.Common.Util.EnvironmentSelector.Data;
using Branevia.UI.Base;
using Frictionless;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Start
{
    /// <summary>
    /// Starts the game as the engine does on a device: the scenes are registered, the first one is loaded, and the
    /// frame loop runs. The game server the game talks to is a setting: the service configuration's environment is
    /// pointed at the given endpoint (as the game's environment selection does with a URL), and the device trusts
    /// the server's certificate.
    /// </summary>
    public static class GameStart
    {
        private static bool _homeScenesLoaded;

        /// <summary>
        /// Points the game at the server's endpoint, as the environment "local" (the game keeps its login per
        /// environment, so it finds it again whatever port the server has), and the maker's analytics at the same
        /// server; the certificate is the one the server presents.
        /// </summary>
        public static void UseServer(string endpoint, X509Certificate2 certificate)
        {
            if (certificate != null) EngineLoop.TrustedCertificates.Add(certificate);
            var environment = new EnvironmentInfo { EnvironmentName = "local", EnvironmentPrefix = "local", EnvironmentApiEndpoint = endpoint };
            typeof(PepeServiceConfiguration)
                .GetMethod("SetNewConfiguration", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { environment });
            // The maker's analytics is served by the game server stand-in too. Its key forms the host of the analytics
            // URLs ("https://" + key + path), so the key is the server's host and port, and the paths the stand-in's.
            JsonUtility.FromJsonOverwrite("{\"_titanKey\":\"" + new System.Uri(endpoint).Authority +
                "\",\"_analyticsRegistrarUri\":\"/analytics/register\",\"_analyticsEventsUri\":\"/analytics/events\"}",
                Cymetec.CymetecPlatformConfig.LoadFromResources());
        }

        /// <summary>
        /// Registers the scenes and loads the first one (the age selection where the age gate applies). What the
        /// loading screen shows of the game's progress (each loading step as it starts, each game state once its
        /// scenes are in) is printed, as there is no screen.
        /// </summary>
        public static void Launch(bool ageGate)
        {
            _homeScenesLoaded = false;
            Listen();
            // The game's reset (PepeSceneManager.ResetGame) drops every message's listeners and loads the initialization again.
            SceneManager.sceneLoaded -= OnSceneLoaded;
            SceneManager.sceneLoaded += OnSceneLoaded;
            Scenes.Register(ageGate);
            SceneManager.LoadScene(0);
        }

        /// <summary>The home state: the city builder's scenes are loaded and the UI shows HOME.</summary>
        public static bool AtHome
        {
            get
            {
                return _homeScenesLoaded && UIManager.Instance != null && UIManager.Instance.CurrentStates.Contains("HOME");
            }
        }

        /// <summary>The game state, once the game has made its state manager.</summary>
        public static string CurrentState
        {
            get
            {
                return ServiceFactory.Instance.HasInstance<PepeStateManager>()
                    ? ServiceFactory.Instance.Resolve<PepeStateManager>().CurrentState.ToString()
                    : "none";
            }
        }

        private static void Listen()
        {
            MessageRouter.RemoveListener<SceneFinishedLoadMessage>(OnSceneFinishedLoad);
            MessageRouter.AddListener<SceneFinishedLoadMessage>(OnSceneFinishedLoad);
            MessageRouter.RemoveListener<LoadingStepStartedMessage>(OnLoadingStepStarted);
            MessageRouter.AddListener<LoadingStepStartedMessage>(OnLoadingStepStarted);
        }

        private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (scene.name == "scene_initialization") Listen();
        }

        private static void OnSceneFinishedLoad(SceneFinishedLoadMessage message)
        {
            Debug.Log("[Start] game state " + message.NewState + ": its scenes are loaded");
            _homeScenesLoaded = message.NewState == GameState.CityBuilder;
        }

        private static void OnLoadingStepStarted(LoadingStepStartedMessage message)
        {
            if (message.Step is SerialStepComposite || message.Step is ParallelStepComposite) return;
            Debug.Log("[Start] loading step " + message.Step.GetType().Name);
        }
    }
}
