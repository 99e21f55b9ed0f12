/*
 * Holds the current game state, which starts at Initialization, and reports each change
 * synchronously to OnStateChange subscribers such as PepeSceneManager. Optional data passed with a
 * request is kept until the next reader takes it once through PopData.
 */
using System;
using Branevia.Pepe.Business.Manager;

namespace Branevia.Pepe.Business.Management
{
    public class PepeStateManager : IPepeStateManager
    {
        public event Action<GameState,GameState> OnStateChange;

        public GameState CurrentState { get; private set; }

        object _transitionData;

        public PepeStateManager()
        {
            CurrentState = GameState.Initialization;
        }

        /// <summary>
        /// Accepts any target, even the current state, and always returns true; subscribers filter
        /// out repeats. The stored data is replaced even with null, so data that was never popped
        /// is lost.
        /// </summary>
        public bool RequestStateChange(GameState targetState, object data = null)
        {
            _transitionData = data;

            var oldState = CurrentState;
            CurrentState = targetState;
            HandleStateChange(oldState, CurrentState);

            return true;
        }

        /// <summary>
        /// Hands the data out once; a second call returns null.
        /// </summary>
        public object PopData()
        {
            object ret = _transitionData;
            _transitionData = null;
            return ret;
        }

        private void HandleStateChange(GameState oldState, GameState newState)
        {
            // Invoking an event with no subscribers would throw, so it returns early.
            if (OnStateChange == null)
            {
                return;
            }

            OnStateChange(oldState, newState);
        }
    }
}
