/*
 * Drives the account flow as a finite state machine keyed by EAccountState. States are registered
 * once and linked back to the machine. Transitions map a (current state, event) pair to one target
 * state. Start or TriggerEvent moves to a state and runs its OnEnterState as a coroutine with the
 * shared context object. The machine begins in a built-in Uninitialized state, so states and
 * transitions must be registered before Start.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.Account.StateMachine {
    using System.Collections.Generic;
    using Frictionless;
    using Common.Scripts;
    using UnityEngine;
    using Util;
    using Branevia.Pepe.Business.Management;
    using Branevia.Pepe.Core.PepePlatform.Services.Account.StateMachine.Login;

    public class StateMachine {
        /// <summary>
        /// Holds one instance per state value; a second registration for the same value is ignored.
        /// </summary>
        private readonly Dictionary<EAccountState, IState> _registeredStates;
        /// <summary>
        /// Keyed by (from state, event); each pair has exactly one target state.
        /// </summary>
        private readonly Dictionary<KeyValuePair<EAccountState, EEvents>, EAccountState> _registeredTransitions;

        private EAccountState _currentState;
        private readonly object _ctx;
        private readonly string _name;

        //------------------------------------------------------------------------------------------
        public StateMachine(string name, object context) {
            _ctx = context;
            _name = name;
            _registeredStates = new Dictionary<EAccountState, IState>();
            _registeredTransitions = new Dictionary<KeyValuePair<EAccountState, EEvents>, EAccountState>();

            // Registering Uninitialized here lets Start test against it and lets transitions out
            // of it be registered.
            StateUninitialized unitiniaized = new StateUninitialized();
            RegisterState(unitiniaized);

            _currentState = unitiniaized.State;
        }

        //------------------------------------------------------------------------------------------
        public EAccountState CurrentState { get { return _currentState; } }

        //------------------------------------------------------------------------------------------
        public void RegisterState(IState state) {
            // The first state registered for a value wins; later ones are logged and dropped
            // without SetFSM being called.
            if (_registeredStates.ContainsKey(state.State)) {
                Debug.LogWarning("[" + _name + "]" + "FSM state already registered : " + state.State);
                return;
            }

            _registeredStates.Add(state.State, state);
            state.SetFSM(this);
        }

        //------------------------------------------------------------------------------------------
        public void RegisterTransition(EAccountState from, EEvents evt, EAccountState to) {
            // Both ends must already be registered, so register states before transitions. A
            // repeated (from, event) pair keeps its first target: adding A+e->B and then A+e->C
            // leaves A+e->B.
            if (!_registeredStates.ContainsKey(from)) {
                Debug.LogWarning("[" + _name + "]" + "FSM unregistered state : " + from);
                return;
            }

            if (!_registeredStates.ContainsKey(to)) {
                Debug.LogWarning("[" + _name + "]" + "FSM unregistered state : " + to);
                return;
            }

            if (_registeredTransitions.ContainsKey(new KeyValuePair<EAccountState, EEvents>(from, evt))) {
                Debug.LogWarning("[" + _name + "]" + "FSM transition already registered : " + from + " : " + evt + " -> " + to);
                return;
            }

            _registeredTransitions.Add(new KeyValuePair<EAccountState, EEvents>(from, evt), to);
        }

        //------------------------------------------------------------------------------------------
        public void TriggerEvent(BaseEvent evt) {
            // The state changes before OnEnterState starts, so any event raised during entry is
            // looked up from the new state. The coroutine receives the triggering event, whose
            // parameters the new state can read.
            if (_registeredTransitions.TryGetValue(new KeyValuePair<EAccountState, EEvents>(_currentState, evt.Event),
                                                   out EAccountState state)) {
                _currentState = state;
                EventProxy.StartCoroutine(_registeredStates[_currentState].OnEnterState(_ctx, evt));
            } else {
                // An unknown pair leaves the current state unchanged; when a social login is
                // bound, the whole game is reset as well.
                Debug.LogWarning("[" + _name + "]" + "FSM transition is unknown : " + _currentState + " : " + evt);

                if (AccountSystem.Instance.HasSocialLoginBound) {
                    ServiceFactory.Instance.Resolve<PepeSceneManager>().ResetGame();
                }
            }
        }

        //------------------------------------------------------------------------------------------
        public bool Start(EAccountState state) {
            // Start works only from Uninitialized and only for a registered target; otherwise it
            // returns false and changes nothing. The entry coroutine receives a null event.
            if (_currentState == EAccountState.Uninitialized) {
                if (_registeredStates.ContainsKey(state)) {
                    _currentState = state;

                    EventProxy.StartCoroutine(_registeredStates[_currentState].OnEnterState(_ctx, null));

                    return true;
                }
            }

            return false;
        }
    }
}
