/*
 * Decides whether a deep-link command runs now, later or not at all, from the invoker's state, the
 * tutorial and the open UI screens. While the state is Initializing, ExecuteDeepLinkCommand stores
 * the command, and setting State to Ready replays it through the same method. In Ready a command
 * runs only when no blocker applies, and a blocked command is dropped, not queued. Blocked drops
 * every command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Manager.DeepLink.Commands;
using Branevia.Pepe.Business.Manager.DeepLink.Invoker;
using Branevia.UI.Base;
using Frictionless;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using UnityEngine;

namespace Branevia.Pepe.Business.Manager.DeepLink.Invoker
{
    public class DeepLinkInvoker : IDeepLinkInvoker
    {
        /// <summary>
        /// UI state names that stop a deep link while any of them is open; current states are
        /// upper-cased before comparison, so entries here must be upper case.
        /// </summary>
        private static readonly string[] _criticalUiStates =
        {
            "GAME_PAUSED",
            "GAME_SETTINGS",
            "BLOCKER_LOADING",
            "RECOVER_ACCOUNT",
            "ARE_YOU_SURE",
            "MAINTENANCE_POPUP",
            "ERROR",
            "STORAGE_ERROR",
            "INTRO",
            "PRANK",
            "CRATES_POPUP",
            "CRATES_REWARD",
            "END_MATCH",
            "CHOOSE_YOUR_NAME_POPUP",
            "BUILDING_PLACEMENT",
            "CONNECTION_LOADING",
            "REGION_UNLOCK",
            "LEVEL_UP_POPUP",
            "LEVEL_UP_CONGRATS",
            "SET_DEFENDERS",
        };

        /// <summary>
        /// Hashes of the names above, sorted once in the constructor so CheckCriticalStateBlocker
        /// can binary search them.
        /// </summary>
        private List<int> _criticalStateHashList;
        
        /// <summary>
        /// Only one command is held: a second call while Initializing replaces the first, along
        /// with its tutorial flag.
        /// </summary>
        private IDeepLinkCommand _pendingDeepLinkCommand;
        private bool _ignoreTutorialCheck;


        private EDeepLinkInvokerState _state;
        public DeepLinkInvoker()
        {
            _state = EDeepLinkInvokerState.Initializing;
            InitializeCriticalStatesHashList();
        }

        private void InitializeCriticalStatesHashList()
        {
            _criticalStateHashList = new List<int>(_criticalUiStates.Length);

            for (int i = 0; i < _criticalUiStates.Length; i++)
            {
                _criticalStateHashList.Add(GetStateHash(_criticalUiStates[i]));
            }
            _criticalStateHashList.Sort(); //BinarySearch needs this to be sorted
        }

        public EDeepLinkInvokerState State {
            get {
                return _state;
            }
            // Setting Ready with a stored command runs it at once; State is already Ready, so it
            // is not stored again, and the field is cleared whether the blockers let it run or
            // not. Setting any other state keeps it.
            set {
                _state = value;
                
                //There was a pending Deep-Link => Execute it now
                if (_pendingDeepLinkCommand != null && _state == EDeepLinkInvokerState.Ready) {
                    ExecuteDeepLinkCommand(_pendingDeepLinkCommand, _ignoreTutorialCheck);
                    
                    _pendingDeepLinkCommand = null;
                    _ignoreTutorialCheck = false;
                }
            }
        }

        private bool CheckTutorialBlocker()
        {
            TutorialFacade tutorialFacade = ServiceFactory.Instance.Resolve<TutorialFacade>();
            // && binds tighter than ||, so the null check guards only the StepActive read; an
            // unfinished on-rails tutorial blocks on its own.
            return (!tutorialFacade.OnRailsTutorialCompleted 
                    || TutorialManagerV2.Instance != null && TutorialManagerV2.Instance.StepActive);
        }

        private bool CheckCriticalStateBlocker()
        {
            // A current state blocks when its upper-cased hash is in the list; BinarySearch
            // returns a non-negative index only on a match.
            return UIManager.Instance.CurrentStates.Any(i => _criticalStateHashList.BinarySearch(GetStateHash(i.ToUpper())) >= 0);
        }

        private int GetStateHash(string stateName)
        {
            return Animator.StringToHash(stateName);
        }

        public void ExecuteDeepLinkCommand(IDeepLinkCommand command, bool ignoreTutorialCheck)
        {
            switch (State) {
                case EDeepLinkInvokerState.Blocked: {
                    return;
                }
                
                case EDeepLinkInvokerState.Initializing: {
                    // Keeps a reference to the DeepLink so the queue can execute it later
                    _pendingDeepLinkCommand = command;
                    _ignoreTutorialCheck = ignoreTutorialCheck;
                    break;
                }
                
                case EDeepLinkInvokerState.Ready: {
                    // The caller may skip the tutorial check, but not the critical-screen check.
                    if (!ignoreTutorialCheck && CheckTutorialBlocker())
                        return;
                    
                    if (CheckCriticalStateBlocker())
                        return;
                    
                    Execute(command);
                    break;
                }
                
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        private void Execute(IDeepLinkCommand command)
        {
            command.Execute();
        }

        public void Reset()
        {
            //Resets the State to prepare for the next MainMenu load
            _state = EDeepLinkInvokerState.Initializing;
            
            //Invalidates the last DeepLink
            _pendingDeepLinkCommand = null;
            _ignoreTutorialCheck = false;
        }
    }
}
