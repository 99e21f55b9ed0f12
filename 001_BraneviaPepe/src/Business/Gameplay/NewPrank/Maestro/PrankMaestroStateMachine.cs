/*
 * Tracks the prank battle's current phase as a plain enum. It starts in Loading until
 * StartStateMachine moves it to BattleStart. Each GoToState stores the new state before invoking
 * OnStateChange, so handlers read the updated CurrentState.
 */
using System;
using Branevia.Pepe.Business.Gameplay.NewPrank.Exception.PrankMaestro;
using UnityEngine;
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Maestro
{
    public class PrankMaestroStateMachine
    {
        public PrankMaestroStateMachine()
        {
            CurrentState = EPrankMaestroStates.Loading;
        }
        public EPrankMaestroStates CurrentState { get; private set; }
        /// <summary>
        /// Null when nobody listens; ChangeState checks for null before invoking it.
        /// </summary>
        public Action<EPrankMaestroStates> OnStateChange;
        public void StartStateMachine()
        {
            GoToState(EPrankMaestroStates.BattleStart);
        }
        public void GoToState(EPrankMaestroStates state)
        {
            ChangeState(state);
        }
        private void ChangeState(EPrankMaestroStates state)
        {
            CurrentState = state;
            if (OnStateChange != null)
            {
                OnStateChange(state);
            }
        }
    }
}
