/*
 * A leave-battle button that is shown only while the UI is in one of the source states set in the
 * inspector. UpdateState looks for the first configured transition whose FromUIState list shares
 * any state with UIManager's current states. If one is found, the button moves to the clickable
 * leave state; otherwise it is hidden. A click asks EndMatchFacade to leave the battle toward that
 * transition's ToUIState.
 */
using System;
using System.Linq;
using Frictionless;
using UnityEngine;
using Branevia.Pepe.Business.UI.Buttons.Base;
using Branevia.Pepe.Business.UI.Buttons.Decorators;
using Branevia.UI.Base;
using Branevia.Pepe.Common.Util.Attributes;
using Branevia.Pepe.Common.FSM;
using JetBrains.Annotations;

namespace Branevia.Pepe.Business.UI.EndMatch
{
    public class LeaveBattleButtonViewModel : FSMButtonViewModel
    {
        [Serializable]
        public class UIStateTransition
        {
            [AsUIStatePopup]
            public string[] FromUIState;
            [AsUIStatePopup]
            public string ToUIState;
        }

        [UsedImplicitly]
        [SerializeField]
        private UIStateTransition[] _uiStatesTransitions;
        private UIStateTransition _currentTransition;

        protected IState _leaveBattleState;

        protected override void InitializeStates()
        {
            base.InitializeStates();

            // Wraps the visible state so that a click runs OnClick.
            _leaveBattleState = new ActionButtonStateDecorator(OnClick, _visibleState);
        }

        protected void OnClick()
        {
            var battleStateManager = ServiceFactory.Instance.Resolve<EndMatchFacade>();
            // Uses the transition picked by the last UpdateState; the leave state is entered only
            // when that transition was non-null.
            battleStateManager.LeaveBattle(_currentTransition.ToUIState);
        }

        protected override void UpdateState()
        {
            // Array order matters: when several transitions match the current states, the first
            // one wins.
            _currentTransition = _uiStatesTransitions.FirstOrDefault(i => UIManager.Instance.CurrentStates.Intersect(i.FromUIState).Any());
            ChangeStateTo(_currentTransition != null ? _leaveBattleState : _invisibleState);
        }
    }
}
