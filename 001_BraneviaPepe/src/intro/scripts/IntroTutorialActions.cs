/*
 * Runs the intro tutorial sequence through an Animator. On Start it finds the available intro
 * tutorial steps, sorts them by label, maps the first one to an animator trigger through the
 * serialized step-to-act list, fades music and ambience down, preloads the home and city scenes
 * and hides the loading layer. After that it listens for tutorial update messages. On each message
 * it uses up one queued advance from _stepsToAdvance, or plays the final act once the last
 * configured step is active. The public methods and the connectivity check are entry points for
 * buttons or animation events. End unsubscribes, advances the step config and requests the city
 * builder state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.Pepe.Business.Gameplay.TutorialV2.Agents;
using Branevia.Pepe.Business.Management;
using Branevia.Pepe.Common.AssetFileSystem;
using Branevia.Pepe.Core.Audio;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.UI.Base;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Branevia.Pepe.intro.scripts
{
    public class IntroTutorialActions : MonoBehaviour
    {
        private PepeSceneManager _sceneMan;
        private PepeStateManager _stateMan;
        private Animator _anim;
        private TutorialFacade _tutorialFacade;

        [SerializeField]
        [Range(0, 10)]
        private float _fadeTime;

        [SerializeField]
        [UsedImplicitly]
        private List<StepToAct> _stepToAct;

        [SerializeField]
        [UsedImplicitly]
        private GameObject[] _objectsToDestroy;

        /// <summary>
        /// Counts advances that could not run yet. Start adds one when its step has no act,
        /// AdvanceStep adds one when no step is active, and each tutorial update message uses up at
        /// most one.
        /// </summary>
        private int _stepsToAdvance = 0;

        private const string _isLoadingFinishedAnimatorKey = "is_loading_finished";
        /// <summary>
        /// Static, so startup analytics are tracked once per process even if this scene is loaded
        /// again.
        /// </summary>
        private static bool _benchmarkOutput = false;
        private const string _approvedBundleDownloadKey = "approvedBundleDownload";

        [UsedImplicitly]
        private void Awake()
        {
            _anim = GetComponent<Animator>();
        }

        [UsedImplicitly]
        private void Start()
        {
            if (!_benchmarkOutput)
            {
                _benchmarkOutput = true;
                AnalyticsManager.Instance.TrackStartupComplete();
            }

            _sceneMan = ServiceFactory.Instance.Resolve<PepeSceneManager>();
            _stateMan = ServiceFactory.Instance.Resolve<PepeStateManager>();

            try
            {
                // Resolving can throw when the game services are not running; _tutorialFacade then
                // stays null and the step selection below is skipped.
                _tutorialFacade = ServiceFactory.Instance.Resolve<TutorialFacade>();
            }
            catch (Exception)
            {
                Debug.LogError("couldn't locate tutorial facade, are you running the game?");
            }

            AudioMixerController.Instance.FadeParameterToValue(EAudioMixerParameter.MusicVolume, -80.0f,
                _fadeTime);

            AudioMixerController.Instance.FadeParameterToValue(EAudioMixerParameter.AmbiencesVolume, -80.0f,
                _fadeTime);

            bool lastPhase = false;

            if (_tutorialFacade != null)
            {
                // The ordinal, case-insensitive sort puts the lowest label first, for example
                // "Intro_01" before "intro_02", so index 0 is the earliest remaining intro step.
                var byOrderList = _tutorialFacade.AvailableSteps.FindAll(p => p.StepType == ETutorialStepType.Intro);
                byOrderList.Sort(StepComparer);

                var anim = string.Empty;
                if (byOrderList.Count > 0)
                {
                    var label = byOrderList[0].Label;

                    for (var i = 0; i < _stepToAct.Count; i++)
                    {
                        var sta = _stepToAct[i];
                        if (sta.TutorialStep.Equals(label))
                        {
                            if (!string.IsNullOrEmpty(sta.IntroAct))
                            {
                                // lastPhase is true only when the matched entry is the last one in
                                // _stepToAct. Start then calls LoadHomeAssets right after hiding
                                // the loading screen.
                                lastPhase = i == _stepToAct.Count - 1;
                                anim = sta.IntroAct;
                            }

                            break;
                        }
                    }

                    // If no entry matches the label, or the matching entry has an empty act, the
                    // first entry's act plays instead and one advance is queued. This path needs
                    // _stepToAct to hold at least one entry.
                    if (string.IsNullOrEmpty(anim))
                    {
                        _stepsToAdvance++;
                        anim = _stepToAct[0].IntroAct;
                    }

                    _anim.SetTrigger(anim);
                }
            }

            // Preloading here lets LoadHomeAssetsAsync activate these scenes later rather than
            // load them from scratch.
            _sceneMan.PreloadScene("scene_home_screen");
            _sceneMan.PreloadScene("scene_city");
            HideLoadingScreen();
            if (lastPhase) LoadHomeAssets();

            MessageRouter.AddListener<TutorialUpdateMessage>(OnTutorialUpdateMessageReceived);
        }

        private int StepComparer(GITutorialStep x, GITutorialStep y)
        {
            return string.Compare(x.Label, y.Label, StringComparison.OrdinalIgnoreCase);
        }

        private static void HideLoadingScreen()
        {
            UIManager.Instance.DisableLayer(2); //2 loading screen
        }

        /// <summary>
        /// With an active step the tutorial advances at once, if the manager exists. Otherwise the
        /// advance is counted and applied on the next tutorial update message.
        /// </summary>
        public void AdvanceStep()
        {
            if (_tutorialFacade.HasActiveStep)
            {
                if (TutorialManagerV2.Instance != null)
                {
                    TutorialManagerV2.Instance.AdvanceTutorial();
                }
            }
            else
            {
                _stepsToAdvance++;
            }
        }

        public void AdvanceConfig()
        {
            if (TutorialManagerV2.Instance != null)
            {
                TutorialManagerV2.Instance.AdvanceStepConfig();
            }
        }

        public void OnTapped(Button btn)
        {
            // Making the button non-interactive stops repeated taps from stacking extra "next"
            // triggers.
            _anim.SetTrigger("next");
            btn.interactable = false;
        }

        public void LoadHomeAssets()
        {

            StartCoroutine(LoadHomeAssetsAsync());
        }

        public void OpeningCurtains()
        {
            TutorialManagerV2.Instance.ForceEnableOverlay();
        }

        [UsedImplicitly] // Used in animations
        private void CheckNetworkConnectivityAndAdvanceStep()
        {
            AdvanceStep();
            CheckConnectivity();
        }
        
        private void CheckConnectivity()
        {
            StartCoroutine(CheckNetworkConnectivity());
        }

        /// <summary>
        /// Each prompt is yielded in turn, so the download disclosure waits until the no-connection
        /// popup has been dismissed.
        /// </summary>
        private IEnumerator CheckNetworkConnectivity()
        {
            ConnectionStatus connectionStatus = ServiceFactory.Instance.Resolve<ConnectionStatus>();

            if (!connectionStatus.HasConnection)
            {
                //Wait for the player to accept the "No connection alert form" before continuing
                yield return connectionStatus.ShowNoInternetPopup();
            }
            
            // The disclosure is shown only when the approval key has never been stored and the
            // asset bundle manager reports that it should be shown.
            if (!PlayerPrefs.HasKey(_approvedBundleDownloadKey) && AssetBundleManager.Instance.ShouldDisplayDownloadDisclosurePopup())
            {
                float downloadAmount = AssetBundleManager.Instance.GetBackgroundContentTotalDownloadedSize();
                yield return AssetBundleManager.Instance.DownloadDialogRoutine(downloadAmount);
            }
        }
        
        public void End()
        {
            // The listener is removed before advancing, so later tutorial updates no longer
            // trigger this scene's animations or step restarts.
            MessageRouter.RemoveListener<TutorialUpdateMessage>(OnTutorialUpdateMessageReceived);
            AdvanceConfig();
            _stateMan.RequestStateChange(GameState.CityBuilder, null);
        }

        private void OnTutorialUpdateMessageReceived(TutorialUpdateMessage obj)
        {
            if (_tutorialFacade.HasActiveStep)
            {
                var step = _tutorialFacade.CurrentStep;
                // The last entry of _stepToAct marks the final phase; when the active step carries
                // its label, that act plays directly.
                var lastTutorialStep = _stepToAct[_stepToAct.Count - 1];
                if (step.Label.Equals(lastTutorialStep.TutorialStep))
                {
                    _anim.SetTrigger(lastTutorialStep.IntroAct);
                }
                else
                {
                    if (_stepsToAdvance > 0 && TutorialManagerV2.Instance != null)
                    {
                        TutorialManagerV2.Instance.AdvanceTutorial();
                        _stepsToAdvance--;
                    }

                    var byOrderList = _tutorialFacade.AvailableSteps.FindAll(p => p.StepType == ETutorialStepType.Intro);
                    byOrderList.Sort(StepComparer);
                    // If the current step is not one of the available intro steps, the earliest
                    // intro step is started so the intro sequence keeps going.
                    if (byOrderList.Count > 0 && !byOrderList.Contains(step))
                    {
                        _tutorialFacade.StartStep(byOrderList[0].Id);
                    }
                }
            }
        }

        private IEnumerator LoadHomeAssetsAsync()
        {
            _anim.SetBool(_isLoadingFinishedAnimatorKey, false);

            // The agent preload starts first, so it runs while the scenes activate; its completion
            // is awaited only at the end.
            TutorialAgentLoadingOperation agentLoadingOperation = TutorialManagerV2.Instance.PreloadTutorialAgents();

            yield return null;

            // ActivatePreloadedScene is retried once per frame until it returns true. The home
            // screen is activated before the city.
            while (!_sceneMan.ActivatePreloadedScene("scene_home_screen"))
            {
                yield return null;
            }

            while (!_sceneMan.ActivatePreloadedScene("scene_city"))
            {
                yield return null;
            }

            yield return null;

            // The animator bool was false for the whole scene activation; setting it true lets the
            // animation leave its loading state.
            _anim.SetBool(_isLoadingFinishedAnimatorKey, true);

            yield return null;

            while (!agentLoadingOperation.Done)
            {
                yield return null;
            }
        }
    }
}
