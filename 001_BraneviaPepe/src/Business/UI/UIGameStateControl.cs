/*
 * Bootstraps the UI once the game scene starts and keeps UI state and audio in step with the game
 * state. Start subscribes to PepeStateManager and applies the current state at once, mutes SFX,
 * runs one-time facade setups, and starts StartNewUi. That coroutine waits, chooses INTRO or HOME,
 * restores SFX, then initializes deep links, leaderboards and tutorial recovery.
 * GameStateChangeHandler maps the city builder, gacha and pranking states to UI states, deep-link
 * blocking and music/ambience fades. Each move to HOME may queue a crate assignment or, after a
 * revenge match, a bank manager popup.
 */
using System.Collections;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Audio;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.Pepe.Business.Manager.DeepLink;
using Branevia.Pepe.Business.Management;
using Branevia.Pepe.Core.Audio;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Facade.Leaderboards;
using Branevia.Pepe.Core.PepePlatform.Services.Account;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.LiveOps;
using Branevia.Pepe.Core.PepePlatform.Services.Queue;
using Branevia.Pepe.Core.PepePlatform.Services.Queue.Commands;
using Branevia.UI.Base;
using Branevia.Util;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI
{
    public class UIGameStateControl : MonoBehaviour
    {
        /// <summary>
        /// In seconds; used for every music/ambience fade and as the delay before stopping all
        /// audio when pranking starts.
        /// </summary>
        [SerializeField, Range(0f, 10f)]
        private float         _fadeTime;

        /// <summary>
        /// Decibel-style mixer values; -80 is the value Start uses to mute SFX before StartNewUi
        /// raises it back to this one.
        /// </summary>
        [SerializeField, Tooltip("SFX Audio Volume (affects Intro and City Builder)"), Range(-80f, 20f)]
        private float         _sfxVolume;
        [SerializeField, Tooltip("Music Audio Volume (affects only City Builder)"), Range(-80f, 20f)]
        private float         _cityBuilderMusicVolume;
        [SerializeField, Tooltip("Ambience Audio Volume (affects only City Builder)"), Range(-80f, 20f)]
        private float         _cityBuilderAmbienceVolume;

        private PepeStateManager _pepeStateManager;

        void Start()
        {
            _pepeStateManager = ServiceFactory.Instance.Resolve<PepeStateManager>();
            _pepeStateManager.OnStateChange += GameStateChangeHandler;
            // Passing the current state as both old and new applies it immediately; the handler
            // only looks at the new state.
            GameStateChangeHandler(_pepeStateManager.CurrentState, _pepeStateManager.CurrentState);

            // StartCoroutine runs StartNewUi up to its first yield right away, so layer 0 is
            // disabled before the SFX mute on the next lines. The mute holds until the coroutine
            // resumes at least 1.5 seconds later.
            StartCoroutine(StartNewUi());

            // down it down, then rise it back
            AudioMixerController.Instance.SetParameterValue(EAudioMixerParameter.SfxVolume, -80f);

            var mobile = ServiceFactory.Instance.Resolve<MobileFacade>();
            mobile.EnableNotificationForTheFirstTime();
            mobile.UpdatePushNotificationInfo();
            mobile.SetupDefaultNotifications();

            ServiceFactory.Instance.Resolve<AllianceFacade>().ProcessPlayerAlliance();

            // initialize live ops event service
            ServiceFactory.Instance.Resolve<LiveOpsEventService>();
            
            ServiceFactory.Instance.Resolve<UiFlowFacade>().Initialize();

            PepeUIManager.Instance.OnBeforeViewStateChange += OnBeforeViewStateChange;
        }

        private void OnBeforeViewStateChange(
            string fromState,
            string toState,
            int layer,
            object context
            )
        {
            // Only transitions into HOME trigger the crate and revenge checks, on any layer.
            if (toState == PepeUIManager.HOME) {
                CheckForOrphanCrates();
                CheckForRevenge();
            }
        }

        private IEnumerator StartNewUi()
        {
            // Layer 0 is disabled while the UI config loads, before any state is chosen.
            PepeUIManager.Instance.DisableLayer(0);

            //Wait for UI config to load
            yield return new WaitForSeconds(1.5f);
            var tutorialFacade = ServiceFactory.Instance.Resolve<TutorialFacade>();
            tutorialFacade.Initialize();
            
            bool anyAvailableStepIntro =
                tutorialFacade.AvailableSteps.Exists(i => i.StepType == ETutorialStepType.Intro);

            var pepeSceneManager = ServiceFactory.Instance.Resolve<PepeSceneManager>();
            bool isSceneIntroLoaded = pepeSceneManager.IsSceneLoaded("scene_intro");
            
            // Any of three signals marks the intro. Example: the intro scene is loaded but
            // DisableTutorial is true, so HOME is chosen.
            bool isIntro = anyAvailableStepIntro || tutorialFacade.IsPlayingIntro || isSceneIntroLoaded;

            string newUIState = isIntro && !TutorialFacade.DisableTutorial
                ? PepeUIManager.INTRO
                : PepeUIManager.HOME;

            PepeUIManager.Instance.ChangeState(newUIState);

            // up it up?
            AudioMixerController.Instance.SetParameterValue(EAudioMixerParameter.SfxVolume, _sfxVolume);

            // wait a frame for the end of page load logic.
            yield return null;

            // These setups run one frame after the state change, once page load logic has
            // finished.
            DeepLinkManager.Instance.Initialize();

            ServiceFactory.Instance.Resolve<LeaderboardFacade>().Initialize();

            // Recovery runs only when the tutorial facade flags it; otherwise it is only marked
            // ready for a later recovery.
            if (tutorialFacade.IsRecovery)
            {
                tutorialFacade.Recover();
            }
            else
            {
                tutorialFacade.ReadyToRecover();
            }
        }

        private void GameStateChangeHandler(GameState oldState, GameState newState)
        {
            // Game states other than these three leave UI and audio unchanged.
            switch (newState)
            {
                case GameState.CityBuilder:
                    // Deep links are unblocked in the city builder and blocked while pranking.
                    DeepLinkManager.Instance.UnBlock();
                    AudioMixerController.Instance
                        .FadeParameterToValue(
                            EAudioMixerParameter.MusicVolume, 
                            _cityBuilderMusicVolume, 
                            _fadeTime
                        );
                    AudioMixerController.Instance
                        .FadeParameterToValue(
                            EAudioMixerParameter.AmbiencesVolume, 
                            _cityBuilderAmbienceVolume, 
                            _fadeTime
                        );
                    PepeUIManager.Instance.ChangeState(PepeUIManager.HOME);
                    break;

                case GameState.Gacha:
                    PepeUIManager.Instance.ChangeState(PepeUIManager.GACHA);
                    break;

                case GameState.Pranking:
                    DeepLinkManager.Instance.Block();

                    AudioMixerController.Instance
                        .FadeParameterToValue(
                            EAudioMixerParameter.MusicVolume,
                            AudioMixerController.MIN_DB,
                            _fadeTime
                        );
                    AudioMixerController.Instance
                        .FadeParameterToValue(EAudioMixerParameter.AmbiencesVolume,
                            AudioMixerController.MIN_DB,
                            _fadeTime
                        );
                    var audioView = ServiceFactory.Instance.Resolve<PepeAudioView>();
                    // StopAll is scheduled after _fadeTime, the length of the fade-outs above, so
                    // sounds are cut once the fade time has passed.
                    EventProxy.InvokeLater(_fadeTime, audioView.StopAll);
                    PepeUIManager.Instance.ChangeState(PepeUIManager.PRANK);
                    break;
            }
        }

        private void OnDestroy()
        {
            if (_pepeStateManager != null)
            {
                _pepeStateManager.OnStateChange -= GameStateChangeHandler;
            }
        }


        /// <summary>
        /// Skips when an assignment command is already queued, and queues at most one per call, for
        /// the first crate that is unassigned, owned by the current account and not from a
        /// delivery.
        /// </summary>
        private void CheckForOrphanCrates()
        {
            var queueService = ServiceFactory.Instance.Resolve<QueueService>();
            if (queueService.QueueContainsCommand<CrateAssignmentQueueCommand>())
            {
                return;
            }

            var deliverySystem = ServiceFactory.Instance.Resolve<DeliverySystemFacade>();
            var items = ServiceFactory.Instance.Resolve<InventoryFacade>().GetItemsByType(EPlayerItemType.Crate);
            for (int i = 0; i < items.Count; i++)
            {
                var crate = items[i] as PlayerItemCrate;
                if (crate != null && 
                    crate.State == ECrateState.Unassigned && 
                    crate.OwnerId == AccountSystem.Instance.Owner &&
                    !deliverySystem.FromDelivery(crate))
                {
                    queueService.Enqueue(new CrateAssignmentQueueCommand(crate), showImmediately:true);
                    return;
                }
            }
        }

        private void CheckForRevenge() {
            var matchmaker = ServiceFactory.Instance.Resolve<MatchMakingFacade>();
            // The revenge flag is reset before queueing, so each return from revenge queues the
            // popup once.
            if (matchmaker.IsReturningFromRevenge) {
                matchmaker.ResetRevengeState();
                var queue = ServiceFactory.Instance.Resolve<QueueService>();
                queue.Enqueue(
                    new ChangeStateQueueComand(
                        PepeUIManager.BANK_MANAGER_POPUP,
                        EQueuePriority.ChangeUiState
                    )
                );
            }
        }
    }
}
