/*
 * Drives a battle by passing the battle instance's flow events to the prank view at the pace the
 * view can handle. StartBattle polls each frame until the view is idle, then marks the prank ready
 * and asks for the loading screen to fade out. Once the fade-out message arrives, it starts the
 * battle instance. Flow events are queued and handed to the view one by one while the view is not
 * busy, and the view's busy-state change resumes the draining. Input events are answered
 * automatically when the turn owner has no skills, by the view for team 0, or at random for other
 * teams.
 */
using System.Collections.Generic;
using System.Linq;

using Branevia.DataStructures;
using Branevia.Messaging;
using Branevia.Pepe.Battle;
using Branevia.Pepe.Battle.Events;
using Branevia.Pepe.Battle.Flow;
using Branevia.Pepe.Battle.Flow.Events;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.FlowEventHandler;
using Branevia.Pepe.Business.Loading;
using Branevia.Util;

using UnityEngine;
using Branevia.Pepe.Battle.Common;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Maestro
{
    public class PrankMaestro
    {
        /// <summary>
        /// Set when the view first reports idle after StartBattle; nothing here clears it again.
        /// </summary>
        public bool IsPrankReady { get; private set; }

        private readonly BattleInstance _battleInstance;
        private readonly IPrankView _prankView;
        
        /// <summary>
        /// Written by the fade-out message handler and read by the per-frame WaitForLoadingFlag
        /// poll.
        /// </summary>
        private bool _loadingScreenFadedOut;
        /// <summary>
        /// Set when a change into the Prank state is processed; the scene is reset the next time
        /// the view becomes idle, before any further events go out.
        /// </summary>
        private bool _needToReset;

        /// <summary>
        /// The input event waiting for the view's OnInput callback; cleared when that callback
        /// arrives.
        /// </summary>
        private WaitForInputPrankFlowEvent _activeInputEvent;

        public PrankMaestro(BattleInstance battleInstance, IPrankView prankView)
        {
            _battleInstance = battleInstance;
            _battleInstance.BattleEvent += HandleBattleEvent;
            
            _prankView = prankView;
            _prankView.OnBusyStateChanged += PrankViewOnOnBusyStateChanged;
        }

        /// <summary>
        /// Holds flow events while the view is busy; they are handed out in arrival order.
        /// </summary>
        private readonly Queue<BasePrankFlowEvent> _eventQueue = new Queue<BasePrankFlowEvent>();

        /// <summary>
        /// Only hooks a per-frame poll; the battle instance itself starts after the view is ready
        /// and the loading screen has faded out.
        /// </summary>
        public void StartBattle()
        {
            EventProxy.OnUpdate.AddListener(WaitForPrankView);
        }

        private void WaitForPrankView()
        {
            bool isViewReady = !_prankView.IsBusy;

            if (isViewReady)
            {
                EventProxy.OnUpdate.RemoveListener(WaitForPrankView);
                IsPrankReady = true;

                _loadingScreenFadedOut = false;
                // The listener is registered before the fade-out is requested, so a message sent
                // in direct reply is still caught.
                EventProxy.OnUpdate.AddListener(WaitForLoadingFlag);
                MessageRouter.AddListener<LoadingScreenFadeOutMessage>(OnLoadingScreenFadeOut);
                MessageRouter.RaiseMessage(new LoadingScreenFadeOutStartMessage());
            }
        }

        private void WaitForLoadingFlag()
        {
            if (_loadingScreenFadedOut)
            {
                EventProxy.OnUpdate.RemoveListener(WaitForLoadingFlag);
                MessageRouter.RemoveListener<LoadingScreenFadeOutMessage>(OnLoadingScreenFadeOut);
                
                StartBattleInstance();
            }
        }

        private void StartBattleInstance()
        {
            _battleInstance.StartBattle();
        }

        /// <summary>
        /// Every event is queued first, so order holds even when the view is busy and draining has
        /// to wait.
        /// </summary>
        private void HandleBattleEvent(object sender, PrankFlowEventArgs e)
        {
            _eventQueue.Enqueue(e.PrankFlowEvent);
            ProcessNextEvent();
        }

        private void OnLoadingScreenFadeOut(LoadingScreenFadeOutMessage obj)
        {
            _loadingScreenFadedOut = true;
        }

        /// <summary>
        /// Only the change to idle matters. The pending reset runs before draining, so the next
        /// event is shown on a fresh scene.
        /// </summary>
        private void PrankViewOnOnBusyStateChanged(bool isBusy)
        {
            if (isBusy)
            {
                return;
            }
            
            if (_needToReset)
            {
                _needToReset = false;
                _prankView.ResetScene();
            }
            
            ProcessNextEvent();
        }

        private void ProcessNextEvent()
        {
            // Stops as soon as handling an event makes the view busy; the rest waits for the next
            // idle notification.
            while (!_prankView.IsBusy && _eventQueue.Any())
            {
                var ev = _eventQueue.Dequeue();

                _prankView.HandleEvent(_battleInstance.PrankModel, ev);
                if (ev is WaitForInputPrankFlowEvent inputEvent)
                {
                    HandleInput(inputEvent);
                }

                if (ev is StateChangePrankFlowEvent stateChangeEvent)
                {
                    // The battle end event goes to the back of the queue, behind anything already
                    // waiting.
                    if (stateChangeEvent.FromState == EPrankFlowState.BattleEnd)
                    {
                        int starsEarned = GetNumberOfStars();
                        _eventQueue.Enqueue(new BattleEndFlowEvent
                                            {
                                                EndedBattleInstance = _battleInstance,
                                                Stars = starsEarned
                                            });
                    }
                    if (stateChangeEvent.ToState == EPrankFlowState.Prank)
                    {
                        _needToReset = true;
                    }
                }
            }
        }

        /// <summary>
        /// No skills sends the first valid target with an empty skill id, so ValidTargets must not
        /// be empty. Team 0 hands the choice to the view. Other teams pick a random target and
        /// skill.
        /// </summary>
        private void HandleInput(WaitForInputPrankFlowEvent inputEvent)
        {
            PrankCharacter turnOwner = inputEvent.TurnOwner;
            using (PooledList<PrankActiveSkill> availableSkills = PooledList<PrankActiveSkill>.Get())
            {
                turnOwner.GetAvailableSkills(availableSkills);
                
                if (availableSkills.Count <= 0)
                {
                    inputEvent.Input(inputEvent.ValidTargets[0], string.Empty);
                }
                else if (turnOwner.Team == 0)
                {
                    _activeInputEvent = inputEvent;
                    
                    // Only a PepePrankView collects input; with any other view the event is stored
                    // but not answered by this method.
                    if (_prankView is PepePrankView pepePrankView)
                    {
                        pepePrankView.OnInput += OnInput;
                        pepePrankView.WaitForInput(_battleInstance.PrankModel, inputEvent.ValidTargets, inputEvent.TauntTargets, inputEvent.StealthTargets);
                    }
                }
                else
                {
                    // Unity's integer Random.Range excludes the maximum, so 3 valid targets give
                    // an index from 0 to 2.
                    int rndPlayerIndex = Random.Range(0, inputEvent.ValidTargets.Count);
                    int rndSkillIndex = Random.Range(0, availableSkills.Count);
                    
                    inputEvent.Input(inputEvent.ValidTargets[rndPlayerIndex], availableSkills[rndSkillIndex].Id);
                }
            }
        }

        /// <summary>
        /// Counts knocked-out members of Team1. All out gives 0; otherwise the result is 3 minus
        /// the count, at least 1. For example, 0 out gives 3, 1 out gives 2, and 2 out gives 1.
        /// With 5 members and 4 out the subtraction gives -1, which is raised to 1.
        /// </summary>
        private int GetNumberOfStars()
        {
            bool allCharactersKnockedout = _battleInstance.PrankModel.Team1.All(i => i.IsKnockedOut);
            if (allCharactersKnockedout) return 0;
            int knockedOutCharactersCount = _battleInstance.PrankModel.Team1.Count(x=>x.IsKnockedOut);
            return Mathf.Max(1, 3 - knockedOutCharactersCount);
        }

        /// <summary>
        /// Unsubscribes first so the next WaitForInput starts with a single handler. The field is
        /// cleared before Input runs, so if Input leads to a new pending event being stored, that
        /// event is not wiped.
        /// </summary>
        private void OnInput(PrankCharacter target, string skill)
        {
            if (_prankView is PepePrankView pepePrankView)
            {
                pepePrankView.OnInput -= OnInput;
            }
            
            WaitForInputPrankFlowEvent ev = _activeInputEvent;
            _activeInputEvent = null;

            ev.Input(target, skill);
        }
    }
}
