/*
 * Drives the battle phases through a Unity Animator. Entering an animator state looks up its full
 * path hash in a state map and reports the matching EPrankMaestroStates through OnStateChange,
 * while GotoState fires the animator trigger mapped to the requested phase. SetParentAnimator must
 * run before StartStateMachine or GotoState, since both use the stored animator. The trigger map
 * is built on the first OnStateEnter, so GotoState needs a state to have been entered already.
 * BattleStart has no trigger; StartStateMachine reaches it with the Loaded trigger.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Exception.PrankMaestro;
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Maestro
{
    public class PrankMaestroStateMachineBehaviour : StateMachineBehaviour
    {
        public Action<EPrankMaestroStates> OnStateChange;
        private Dictionary<int, EPrankMaestroStates> _cachedStateMap;
        private Dictionary<EPrankMaestroStates, string> _cachedTriggerMap;
        private Animator _animator;
        private EPrankMaestroStates _currentState;
        /// <summary>
        /// Built lazily on first use. Keys are Animator.StringToHash of each state's full path, so
        /// renaming a state or layer in the controller leaves that state unmatched.
        /// </summary>
        private Dictionary<int, EPrankMaestroStates> _stateMap
        {
            get
            {
                if (_cachedStateMap != null)
                {
                    return _cachedStateMap;
                }
                _cachedStateMap = new Dictionary<int, EPrankMaestroStates>();
                _cachedStateMap.Add(Animator.StringToHash("Base Layer.Battle Start"), EPrankMaestroStates.BattleStart);
                _cachedStateMap.Add(Animator.StringToHash("Base Layer.Tick"), EPrankMaestroStates.Tick);
                _cachedStateMap.Add(Animator.StringToHash("Base Layer.Turn Start"), EPrankMaestroStates.TurnStart);
                _cachedStateMap.Add(Animator.StringToHash("Base Layer.Wait For Input"), EPrankMaestroStates.WaitForInput);
                _cachedStateMap.Add(Animator.StringToHash("Base Layer.Prank"), EPrankMaestroStates.Prank);
                _cachedStateMap.Add(Animator.StringToHash("Base Layer.Turn End"), EPrankMaestroStates.TurnEnd);
                _cachedStateMap.Add(Animator.StringToHash("Base Layer.Battle End"), EPrankMaestroStates.BattleEnd);
                return _cachedStateMap;
            }
        }
        public void SetParentAnimator(Animator animator)
        {
            _animator = animator;
        }
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            SetupCachedTriggerMap();
            // On each state entry, every Goto parameter is set false on the animator, once an
            // animator has been set.
            ResetAllTriggers();
            if (_stateMap.ContainsKey(stateInfo.fullPathHash))
            {
                _currentState = _stateMap[stateInfo.fullPathHash];
                if (OnStateChange != null)
                {
                    OnStateChange(_currentState);
                }
            }
            else
            {
                // Animator states missing from the map become None and raise no OnStateChange.
                _currentState = EPrankMaestroStates.None;
            }
        }
        public EPrankMaestroStates CurrentState { get { return _currentState; } }
        public void StartStateMachine()
        {
            _animator.SetTrigger("Loaded");
        }
        public void GotoState(EPrankMaestroStates state)
        {
            // Phases without a trigger, such as BattleStart or None, can't be requested here.
            if (!_cachedTriggerMap.ContainsKey(state))
            {
                throw new PrankMaestroException("State '" + state + "' has no associated trigger!");
            }
            if (_animator == null)
            {
                throw new PrankMaestroException("Animator is null! <o>");
            }
            var trigger = _cachedTriggerMap[state];
            _animator.SetTrigger(trigger);
        }
        private void SetupCachedTriggerMap()
        {
            if (_cachedTriggerMap != null)
            {
                return;
            }
            _cachedTriggerMap = new Dictionary<EPrankMaestroStates, string>();
            _cachedTriggerMap.Add(EPrankMaestroStates.Tick, "GotoTick");
            _cachedTriggerMap.Add(EPrankMaestroStates.TurnStart, "GotoTurnStart");
            _cachedTriggerMap.Add(EPrankMaestroStates.WaitForInput, "GotoWaitForInput");
            _cachedTriggerMap.Add(EPrankMaestroStates.Prank, "GotoPrank");
            _cachedTriggerMap.Add(EPrankMaestroStates.TurnEnd, "GotoTurnEnd");
            _cachedTriggerMap.Add(EPrankMaestroStates.BattleEnd, "GotoBattleEnd");
        }
        private void ResetAllTriggers()
        {
            if (_animator == null)
            {
                return;
            }
            foreach (var pair in _cachedTriggerMap)
            {
                _animator.SetBool(pair.Value, false);
            }
        }
    }
}
