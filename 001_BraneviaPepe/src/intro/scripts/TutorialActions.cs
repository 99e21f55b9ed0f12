/*
 * Animation events and buttons on the intro animator call into this component to drive the
 * tutorial and move to the city. Start fires the intro trigger mapped to the first available
 * tutorial step and subscribes to TutorialUpdateMessage. AdvanceStep either advances the tutorial
 * or, when no step is active, counts a pending advance that the message handler later uses up, one
 * per message. ReleaseAndLoadCity destroys the listed objects, frees assets and preloads the city
 * scene. Activate keeps polling until that scene activates, and End unsubscribes and requests the
 * CityBuilder state.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.Pepe.Business.Management;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Util;
using Frictionless;
using JetBrains.Annotations;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.intro.scripts
{
    public class TutorialActions : MonoBehaviour
    {
        [SerializeField, UsedImplicitly]
        private List<StepToAct> _stepToAct;
        [SerializeField, UsedImplicitly]
        private GameObject[] _objectsToDestroy;

        private PepeSceneManager _sceneMan;
        private PepeStateManager _stateMan;
        private Animator _anim;
        private TutorialFacade _tutorialFacade;

        private bool _releaseDone;
        /// <summary>
        /// Advances requested while no step was active, used up by OnTutorialUpdateMessageReceived.
        /// </summary>
        private int _stepsToAdvance;

        [UsedImplicitly]
        private void Awake()
        {
            _anim = GetComponent<Animator>();
            _sceneMan = ServiceFactory.Instance.Resolve<PepeSceneManager>();
            _stateMan = ServiceFactory.Instance.Resolve<PepeStateManager>();

            // When the facade cannot be resolved, _tutorialFacade stays null and Start skips the
            // intro trigger.
            try
            {
                _tutorialFacade = ServiceFactory.Instance.Resolve<TutorialFacade>();
            }
            catch (Exception)
            {
                DebugLog.Error( "couldn't locate tutorial facade, are you running the game?" );
            }
        }

        [UsedImplicitly]
        private void Start()
        {
            // since we're not in the city anymore when the messages are sent and there's not a way to
            // to control that timing, start the animation that triggers the correct tutorial here instead
            if( _tutorialFacade != null && _tutorialFacade.AvailableSteps.Count > 0 )
            {
                // Only the first available step is looked up, and the first matching entry wins;
                // an entry with an empty IntroAct fires no trigger.
                var step = _tutorialFacade.AvailableSteps[0].Label;

                foreach( var entry in _stepToAct )
                {
                    if( !entry.TutorialStep.Equals( step ) ) continue;
                    if( !string.IsNullOrEmpty( entry.IntroAct ) )
                    {
                        _anim.SetTrigger( entry.IntroAct);
                    }
                    break;
                }
            }

            MessageRouter.AddListener<TutorialUpdateMessage>(OnTutorialUpdateMessageReceived);
        }

        // animation comms to unity
        public void AdvanceStep()
        {
            if( _tutorialFacade.HasActiveStep )
            {
                if( TutorialManagerV2.Instance != null )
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
            if( TutorialManagerV2.Instance != null )
            {
                TutorialManagerV2.Instance.AdvanceStepConfig();
            }
        }

        /// <summary>
        /// Disabling the button after firing "next" keeps a second tap from firing the trigger
        /// again.
        /// </summary>
        public void OnTapped( Button btn )
        {
            _anim.SetTrigger( "next" );
            btn.interactable = false;
        }

        public void Activate()
        {
            StartCoroutine( CheckPreloadedAndActivate() );
        }

        private IEnumerator CheckPreloadedAndActivate()
        {
            // Retries every frame until the scene manager reports the city scene activated, so
            // calling Activate before the preload is ready just waits.
            while( !_sceneMan.ActivatePreloadedScene( "scene_city" ) )
                yield return null;
        }

        public void End()
        {
            // The listener is removed before the state change, so messages raised during the
            // switch no longer reach this object.
            MessageRouter.RemoveListener<TutorialUpdateMessage>(OnTutorialUpdateMessageReceived);
            AdvanceConfig();
            _stateMan.RequestStateChange( GameState.CityBuilder, null );
        }

        /// <summary>
        /// When the current step is the last entry's step, that entry's trigger fires. Otherwise
        /// one pending advance is used, and the first available step is started when the current
        /// step is not among the available steps.
        /// </summary>
        private void OnTutorialUpdateMessageReceived(TutorialUpdateMessage obj)
        {
            if (_tutorialFacade.HasActiveStep)
            {
                var step = _tutorialFacade.CurrentStep;
                var config = _stepToAct[_stepToAct.Count - 1];
                if (step.Label.Equals(config.TutorialStep))
                {
                    _anim.SetTrigger(config.IntroAct);
                }
                else
                {
                    // this will happen if onboarding hasn't already started for some reason
                    if ( _stepsToAdvance > 0 && TutorialManagerV2.Instance != null)
                    {
                        TutorialManagerV2.Instance.AdvanceTutorial();
                        _stepsToAdvance--;
                    }

                    if (_tutorialFacade.AvailableSteps.Count > 0 && !_tutorialFacade.AvailableSteps.Contains(step))
                    {
                        _tutorialFacade.StartStep(_tutorialFacade.AvailableSteps[0].Id);
                    }
                }
            }
        }

        // release all controller assets when reaching the last screen, so the story and character
        // selection can fade out and the city can come in without delay when they tap continue
        public void ReleaseAndLoadCity()
        {
            // _releaseDone is set only when LoadCity finishes, so calls after that do nothing.
            if( !_releaseDone )
                StartCoroutine( LoadCity() );
        }

        private IEnumerator LoadCity()
        {
            // kill game objects
            var count = _objectsToDestroy.Length;
            for( var i = 0; i < count; i++ )
            {
                Destroy( _objectsToDestroy[i] );
            }

            // Destroy takes effect at the end of the frame, so the wait lets the destroyed
            // objects' assets become unreferenced before UnloadUnusedAssets runs.
            yield return null;

            var oper = Resources.UnloadUnusedAssets();
            while( !oper.isDone )
                yield return null;

            // A managed collection runs after the asset unload, then one more frame passes before
            // the city preload starts.
            GC.Collect();
            yield return null;

            // preload city scene
            _sceneMan.PreloadScene( "scene_city" );

            _releaseDone = true;
        }
    }
}
