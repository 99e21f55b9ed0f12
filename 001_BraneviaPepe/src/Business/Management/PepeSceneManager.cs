/*
 * Moves the game between scene sets as the game state changes. Each state change from
 * PepeStateManager is compared with the scenes currently loaded, and a coroutine run through
 * EventProxy does the work: it shows a loading screen, unloads scenes that are no longer needed,
 * activates preloaded scenes or loads the missing ones additively, makes the last new scene
 * active, then hides the loading UI. Scenes preloaded with activation held back live in a shared
 * dictionary that the transition, ActivatePreloadedScene and PreloadScene all read and empty. City
 * region scenes are streamed through the asset bundle loader after the city builder state is
 * entered and freed when it is left. Error messages switch the UI to an error state, and ResetGame
 * tears down services and reloads the initialization scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Branevia.Pepe.Business.Manager;
using Branevia.Pepe.Business.UI;
using Branevia.Pepe.Business.Manager.NotificationBadge;
using Branevia.Pepe.Business.Gameplay.NewPrank;
using Branevia.Pepe.Business.Gameplay.Prank.Data;
using Branevia.Pepe.Business.Manager.DeepLink;
using Branevia.Pepe.Business.Gameplay.RecipeChecker;
using Branevia.Pepe.Business.Management.Data;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.AssetFileSystem;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.DownloadableAsset;
using Branevia.Pepe.Common.MVVM.Bindings;
using Branevia.Pepe.Core.Audio;
using Branevia.Pepe.Core.PepePlatform;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Services.Account;
using Branevia.Pepe.Core.PepePlatform.Services.Advertisement;
using Branevia.Messaging;
using Branevia.UI.Base;
using Branevia.Util;
using Frictionless;
using Cymetec;
using Pepe.Client.Services;
using Pepe.Client.Services.Common;

namespace Branevia.Pepe.Business.Management
{
    public class PepeSceneManager : IPepeSceneManager
    {
        private readonly PepeSceneConfiguration _configuration;
        private readonly PepeStateManager _stateManager;
        /// <summary>
        /// Names of the city region scenes loaded through the asset bundle loader, kept so
        /// UnloadRegionScenes can free exactly those; 8 is only the starting capacity.
        /// </summary>
        readonly List<string> _loadedRegionScenes = new List<string>(8);

        /// <summary>
        /// Scene name to pending async load, each created with activation held back; an entry is
        /// removed as soon as its activation is allowed and it is consumed.
        /// </summary>
        private readonly Dictionary<string, AsyncOperation> _preloadedScenes;
        /// <summary>
        /// Scenes listed here are loaded with the blocking additive SceneManager.LoadScene, with a
        /// frame yielded before and after, instead of waiting on an async operation.
        /// </summary>
        private static readonly HashSet<string> _synchronousLoadScenes = new HashSet<string>()
        {
            "scene_ui",
            "scene_loading",
            "scene_intro",
            "new_scene_prank_live",
            "scene_prank_reload"
        };

        /// <summary>
        /// Built once, on first use in IgnoreCityRegions, with a case-insensitive comparer, and
        /// reused after that.
        /// </summary>
        private HashSet<string> _cityRegions;

        /// <summary>
        /// Set on the first ResetGame call and never cleared here, so later calls on the same
        /// instance do nothing.
        /// </summary>
        private bool _resetting;

        /// <summary>
        /// ServiceFactory must already hold a PepeStateManager, because the handler is attached to
        /// it here.
        /// </summary>
        public PepeSceneManager()
        {
            _configuration = Resources.Load<PepeSceneConfiguration>("data/SceneConfiguration");
            _stateManager = ServiceFactory.Instance.Resolve<PepeStateManager>();
            _stateManager.OnStateChange += GameStateChangeHandler;

            _preloadedScenes = new Dictionary<string, AsyncOperation>();

            MessageRouter.AddListener<ErrorNotificationMessage>(OnErrorNotificationMessage);
        }

        public int LoadedSceneCount { get => SceneManager.sceneCount; }

        /// <summary>
        /// Detaches both subscriptions so that no state change or error message reaches this
        /// instance while ResetGame tears services down.
        /// </summary>
        private void RemoveListeners()
        {
            MessageRouter.RemoveListener<ErrorNotificationMessage>(OnErrorNotificationMessage);

            if (_stateManager != null)
            {
                _stateManager.OnStateChange -= GameStateChangeHandler;
            }
        }

        void ResetUI()
        {
            // Several UI states can share a layer; Distinct disables each layer once.
            foreach (int layer in UIManager.Instance.PossibleStateMap.Values.Distinct())
            {
                UIManager.Instance.DisableLayer(layer);
            }
        }

        /// <summary>
        /// Order matters: listeners come off before services and MessageRouter are reset, region
        /// scenes are freed, then a single-mode load replaces every open scene with the
        /// initialization scene.
        /// </summary>
        public void ResetGame()
        {
            if (_resetting) return;
            _resetting = true;

            CymetecPlatform.Instance.LeaveErrorReportingBreadcrumb("Game reset");

            RemoveListeners();
            ResetUI();

            LocalizationComponent.ResetLocalizationServiceReference();
            BaseTextBinding.ResetLocalizationServiceReference();
            EventProxy.StopAllCoroutines();
            
            AccountSystem.Instance.Reset();
            NotificationBadgeManager.Reset();
            ((PepeServiceFacade)PepePlatformFacade.Instance()).Reset();
            DeepLinkManager.Instance.Reset();

            ServiceFactory.Instance.Reset();
            MessageRouter.Reset();
            AssetBundleLoadFacade.ResetAssetLoader();
            AssetBundleManager.Instance.Reset();
            AdvertisementManager.Reset();
            RecipeChecker.Reset();
            DownloadableAssetSystem.Instance.Reset();

            UnloadRegionScenes();

            // Restores normal game speed in case the game was paused or slowed when the reset
            // happened.
            Time.timeScale = 1.0f;

            string scene = _configuration.GetScenesForState(GameState.Initialization).FirstOrDefault();
            ((PepeServiceFacade)PepePlatformFacade.Instance()).Reset();

            // With no scene configured for Initialization, build index 0 is loaded instead; both
            // calls use single mode, which unloads all other scenes.
            if (string.IsNullOrEmpty(scene))
            {
                SceneManager.LoadScene(0);
            }
            else
            {
                SceneManager.LoadScene(scene);
            }
        }

        public bool IsSceneLoaded(string sceneName)
        {
            Scene scene = SceneManager.GetSceneByName(sceneName);
            // GetSceneByName returns an invalid scene for unknown names, and a valid scene can
            // still be loading, so both checks are needed.
            return scene.IsValid() && scene.isLoaded;
        }

        /// <summary>
        /// Computes which scenes to unload and load for the new state, then runs the transition as
        /// a coroutine. A repeated state, an unconfigured state, or a scene set where every loaded
        /// scene is kept and none is added causes no transition.
        /// </summary>
        private void GameStateChangeHandler(GameState oldState, GameState newState)
        {
            if (oldState == newState)
            {
                return;
            }

            List<string> scenesToLoad = _configuration.GetScenesForState(newState);

            if (scenesToLoad == null)
            {
                return;
            }

            // Names of every scene open right now, used to diff against the new state's list.
            HashSet<string> currentlyLoadedScenes = new HashSet<string>();

            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                currentlyLoadedScenes.Add(SceneManager.GetSceneAt(i).name);
            }

            var commonScenes = currentlyLoadedScenes.Intersect(scenesToLoad).ToList();

            // Every loaded scene is also wanted by the new state and it adds none, so there is
            // nothing to unload or load.
            if (commonScenes.Count == currentlyLoadedScenes.Count && !scenesToLoad.Except(currentlyLoadedScenes).Any())
            {
                return;
            }

            // Example: loaded {scene_ui, city}, new state wants [scene_ui, prank] gives common
            // [scene_ui], unload [city], new [prank].
            var scenesToUnload = currentlyLoadedScenes.Except(commonScenes).ToList();
            // The new state's scenes that are not loaded yet; they are passed as the scenes to load.
            var newScenes = scenesToLoad.Except(currentlyLoadedScenes).ToList();

            if (newState == GameState.CityBuilder)
            {
                // we don't want to unload the city scene when going to city state
                IgnoreCityRegions(scenesToUnload);
            }

            // Raised before the coroutine starts, so listeners run while the old scenes are still
            // loaded.
            MessageRouter.RaiseMessage(new SceneContextChangingMessage()
            {
                FromState = oldState,
                ToState = newState
            });

            // The delay is waited after loading and before the loading screen is hidden; the ready
            // callback makes Pranking also wait for its prank.
            float loadingDelay = _configuration.GetLoadingDelayForState(newState);
            EventProxy.StartCoroutine(
                SceneTransitionCoroutine(scenesToUnload, newScenes, commonScenes, oldState, newState, loadingDelay,
                    null, () => IsReadyToHideLoadingUI(newState)));
        }

        /// <summary>
        /// Removes, in place, every city scene name found in RegionSetup from the unload list, so
        /// city scenes survive the switch into CityBuilder.
        /// </summary>
        void IgnoreCityRegions(List<string> unloadScenes)
        {
            if (_cityRegions == null)
            {
                _cityRegions = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase);
                foreach (var region in RegionSetup.Instance.Regions)
                {
                    if (!string.IsNullOrEmpty(region.CitySceneName))
                    {
                        if (!_cityRegions.Contains(region.CitySceneName))
                          _cityRegions.Add(region.CitySceneName);
                    }
                }
            }

            unloadScenes.RemoveAll(_cityRegions.Contains);
        }

        /// <summary>
        /// Only Pranking waits: it returns false until NewPrankFacade is registered and its
        /// PrankMaestro reports ready; every other state is ready at once.
        /// </summary>
        static bool IsReadyToHideLoadingUI(GameState newState)
        {
            if (newState == GameState.Pranking)
            {
                if (ServiceFactory.Instance.HasInstance<NewPrankFacade>())
                {
                    var prankFacade = ServiceFactory.Instance.Resolve<NewPrankFacade>();
                    return prankFacade.PrankMaestro != null && prankFacade.PrankMaestro.IsPrankReady;
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs one transition frame by frame: loading screen, unloads, callback, shared preloads,
        /// asset bundle unload, loads, active scene, removal of scene_loading, ready wait, delay,
        /// loading UI hidden, SceneFinishedLoadMessage, then region scenes.
        /// </summary>
        private IEnumerator SceneTransitionCoroutine(List<string> unloadScenes,
            List<string> loadScenes,
            List<string> sharedScenes,
            GameState oldState,
            GameState newState,
            float delayAfterLoading = 0.5f,
            Action afterUnloadCallback = null,
            Func<bool> waitToFinishCallback = null)
        {
            // The loading screen is shown only if some scene to load is not loaded yet; with an
            // empty list Exists is false and this yields one frame.
            yield return
                loadScenes.Exists(i => !SceneManager.GetSceneByName(i).isLoaded)
                    ? WaitForLoadingScreen()
                    : null;

            yield return null;

            // Unity cannot unload the last open scene, so unloading is skipped when only one is
            // loaded.
            if (SceneManager.sceneCount > 1)
            {
                UnloadedScenes(unloadScenes);
            }

            yield return null;

            if (afterUnloadCallback != null)
            {
                afterUnloadCallback();
                yield return null;
            }

            // Shared scenes that were preloaded are still held back; allowing activation lets them
            // finish loading in place.
            for (int i = 0; i < sharedScenes.Count; i++)
            {
                string shared = sharedScenes[i];
                if (_preloadedScenes.ContainsKey(shared))
                {
                    AsyncOperation oper = _preloadedScenes[shared];
                    oper.allowSceneActivation = true;
                    _preloadedScenes.Remove(shared);
                }
            }

            yield return null;

            // Wait for assetbundles to unload.
            AssetBundleDownloadQueue.Instance.RequestUnloadAssets();
            // Polls once per frame until the download queue reports that its requested unload is
            // done.
            while (AssetBundleDownloadQueue.Instance.WaitingToUnloadAssets)
            {
                yield return null;
            }

            // Raised only while the loading screen covers the transition; it is set back to
            // BelowNormal after the delay.
            Application.backgroundLoadingPriority = ThreadPriority.High;

            for (int i = 0; i < loadScenes.Count; i++)
            {
                string sceneName = loadScenes[i];

                // Preloaded scenes are only released here and not awaited; the loop moves to the
                // next scene at once.
                if (_preloadedScenes.ContainsKey(sceneName))
                {
                    AsyncOperation oper = _preloadedScenes[sceneName];
                    oper.allowSceneActivation = true;
                    _preloadedScenes.Remove(sceneName);
                }
                else if (_synchronousLoadScenes.Contains(sceneName))
                {
                    yield return null;
                    SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
                    yield return null;
                }
                else
                {
                    yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
                }
            }
            yield return null;

            // The last newly loaded scene becomes active; when no scene was added, the active
            // scene stays as it is.
            string activeScene = loadScenes.LastOrDefault();
            if (!string.IsNullOrEmpty(activeScene))
            {
                SceneManager.SetActiveScene(SceneManager.GetSceneByName(activeScene));
            }
            yield return null;

            // scene_loading is removed unless the new state loads it itself; when the UI is up but
            // the intro is not, the intro transition screen is shown for a second first.
            if (!loadScenes.Contains("scene_loading"))
            {
                if (SceneManager.GetSceneByName("scene_loading").IsValid())
                {
                    if (!IsSceneLoaded("scene_intro") && IsSceneLoaded("scene_ui"))
                    {
                        yield return ShowInitialTransitionScreenCoroutine();
                    }

                    SceneManager.UnloadSceneAsync("scene_loading");
                }
            }

            if (waitToFinishCallback != null)
            {
                while (!waitToFinishCallback())
                {
                    yield return null;
                }
            }

            yield return new WaitForSeconds(delayAfterLoading);

            Application.backgroundLoadingPriority = ThreadPriority.BelowNormal;

            // States that load scene_intro or scene_prank_reload leave the Popups layer up.
            if (!loadScenes.Contains("scene_intro") && !loadScenes.Contains("scene_prank_reload"))
            {
                HideLoadingScreen();
            }

            MessageRouter.RaiseMessage(new SceneFinishedLoadMessage(oldState, newState));

            // Region scenes are touched only after the finished message, so they stream in after
            // the loading UI is gone.
            if (newState == GameState.CityBuilder)
                LoadRegionScenes();
            else if (oldState == GameState.CityBuilder)
                UnloadRegionScenes();
        }

        /// <summary>
        /// Frees each tracked region scene through the asset loader and forgets them all; used on
        /// leaving CityBuilder and on reset.
        /// </summary>
        private void UnloadRegionScenes()
        {
            for (int i = 0; i < _loadedRegionScenes.Count; i++)
                AssetBundleLoadFacade.AssetLoader.FreeScene(_loadedRegionScenes[i]);

            _loadedRegionScenes.Clear();
        }

        /// <summary>
        /// Starts an additive, bundle-backed load of each region's city scene, skipping empty names
        /// and scenes already loaded, and records each name it starts.
        /// </summary>
        private void LoadRegionScenes()
        {
            RegionSetup setup = RegionSetup.Instance;
            for (int i = 0; i < setup.Regions.Length; i++)
            {
                RegionConfig region = setup.Regions[i];
                if (string.IsNullOrEmpty(region.CitySceneName) || SceneManager.GetSceneByName(region.CitySceneName).isLoaded)
                    continue;

                string sceneBundle = AssetBundlePaths.GetCitySceneBundleName(region.CitySceneName);
                string sceneName = region.CitySceneName;
                AssetBundleLoadFacade.AssetLoader.LoadSceneAsync(region.CitySceneName, LoadSceneMode.Additive, sceneBundle);
                _loadedRegionScenes.Add(sceneName);
            }
        }

        /// <summary>
        /// Starts async unloads without waiting for them; empty names, unknown scenes and
        /// scene_loading are skipped, since the coroutine removes scene_loading later.
        /// </summary>
        private void UnloadedScenes(List<string> scenesToUnload)
        {
            for (int i = 0; i < scenesToUnload.Count; i++)
            {
                string currentScene = scenesToUnload[i];
                if (string.IsNullOrEmpty(currentScene) || currentScene.Equals("scene_loading")) continue;

                if (SceneManager.GetSceneByName(currentScene).IsValid())
                {
                    SceneManager.UnloadSceneAsync(currentScene);
                }
            }
        }

        /// <summary>
        /// Three cases: the UI scene is open, so the normal loading screen is shown; the UI scene
        /// is preloaded, so it is released, awaited and the intro screen is shown; otherwise one
        /// frame passes.
        /// </summary>
        private IEnumerator WaitForLoadingScreen()
        {
            if (SceneManager.GetSceneByName("scene_ui").isLoaded)
            {
                yield return ShowLoadingScreenCoroutine();
            }
            else if (_preloadedScenes.ContainsKey("scene_ui"))
            {
                AsyncOperation oper = _preloadedScenes["scene_ui"];
                oper.allowSceneActivation = true;

                while (!oper.isDone)
                {
                    yield return null;
                }

                yield return ShowInitialTransitionScreenCoroutine();
            }
            else
            {
                yield return null;
            }
        }

        /// <summary>
        /// Both screens hold for one second of scaled game time after switching UI state.
        /// </summary>
        private static IEnumerator ShowInitialTransitionScreenCoroutine()
        {
            UIManager.Instance.ChangeState("LOADING_INTRO");
            yield return new WaitForSeconds(1f);
        }

        private static IEnumerator ShowLoadingScreenCoroutine()
        {
            UIManager.Instance.ChangeState("LOADING_01");
            yield return new WaitForSeconds(1f);
        }
        private static void HideLoadingScreen()
        {
            UIManager.Instance.DisableLayer((int)UILayerEnum.Popups);
        }

        /// <summary>
        /// The FORCE_UPDATE code wins over any behaviour and switches the UI without stopping
        /// downloads; the listed behaviours stop downloads first, and any other behaviour is
        /// ignored.
        /// </summary>
        private void OnErrorNotificationMessage(ErrorNotificationMessage msg)
        {
            if(msg.Code == (int)ErrorCode.FORCE_UPDATE)
              UIManager.Instance.ChangeState("FORCE_UPDATE");
            else
            switch (msg.Behaviour)
            {
                case EErrorBehaviour.StorageError:
                    StopDownloadsAndChangeUIState("STORAGE_ERROR");
                    break;
                case EErrorBehaviour.PlayerOrDeviceBanned:
                    StopDownloadsAndChangeUIState("TOO_YOUNG");
                    break;
                case EErrorBehaviour.MaintenanceMode:
                    StopDownloadsAndChangeUIState("LOADING_MAINTENANCE_POPUP");
                    break;
                case EErrorBehaviour.ForceUpdate:
                    StopDownloadsAndChangeUIState("FORCE_UPDATE");
                    break;
                case EErrorBehaviour.ConnectionLost:
                    StopDownloadsAndChangeUIState("CONNECTION_LOST");
                    break;

                default:
                    break;
            }
        }

        public void StopDownloadsAndChangeUIState(string state)
        {
            StopDownloadsAndChangeUIState(state, null);
        }

        /// <summary>
        /// Stops the bundle manager and resets the asset loader before the UI change, passing
        /// errorMsg through, which is null from the one-argument overload.
        /// </summary>
        public void StopDownloadsAndChangeUIState(string state, string errorMsg)
        {
			AssetBundleManager.Instance.Stop();

			AssetBundleLoadFacade.ResetAssetLoader();
            UIManager.Instance.ChangeState(state, false, errorMsg);
        }


        /// <summary>
        /// Releases activation on the first call and returns true only once the load is done,
        /// removing the entry; callers poll until true, and an unknown name gives false.
        /// </summary>
        public bool ActivatePreloadedScene(string sceneName)
        {
            if (_preloadedScenes.ContainsKey(sceneName))
            {
                AsyncOperation oper = _preloadedScenes[sceneName];

                if (!oper.allowSceneActivation)
                {
                    oper.allowSceneActivation = true;
                }

                if (oper.isDone)
                {
                    _preloadedScenes.Remove(sceneName);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Starts an additive load held before activation; returns false while the same name is
        /// still pending, but after activation has removed it, another call starts a new load.
        /// </summary>
        public bool PreloadScene(string sceneName)
        {
            if (!_preloadedScenes.ContainsKey(sceneName))
            {
                AsyncOperation oper = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
                oper.allowSceneActivation = false;
                _preloadedScenes.Add(sceneName, oper);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Preloads every scene configured for the state; names already pending are skipped by
        /// PreloadScene.
        /// </summary>
        public void PreloadStateScenes(GameState targetState)
        {
            List<string> scenes = _configuration.GetScenesForState(targetState);
            for (int i = 0; i < scenes.Count; i++)
            {
                PreloadScene(scenes[i]);
            }
        }
    }
}
