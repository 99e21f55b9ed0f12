/*
 * Base view model that builds its state machine lazily and refreshes its state on each show and
 * each data update. Subclasses fill in InitializeStates and UpdateState.
 */
using Branevia.Pepe.Common.FSM;
using Branevia.Pepe.Common.MVVM;

namespace Branevia.Pepe.Business.UI
{
    public abstract class FSMViewModel : ViewModel
    {
        private bool _isInitialized;

        protected readonly FSM _fsm = new FSM();

        public override void OnShow()
        {
            CheckStateInitialization();
            UpdateState();
            base.OnShow();
        }

        public override void SetData(object data)
        {
            CheckStateInitialization();
            UpdateState();
            base.SetData(data);
        }

        private void CheckStateInitialization()
        {
            // InitializeStates runs once, before the first UpdateState, whichever of OnShow or
            // SetData comes first.
            if (_isInitialized)
                return;

            _isInitialized = true;
            InitializeStates();
        }

        protected void ChangeStateTo(IState newState)
            => _fsm.ChangeStateTo(newState);

        /// <summary>
        /// A null state is never current, even when the machine has no state yet.
        /// </summary>
        public bool IsCurrentState(IState state)
            => state != null && _fsm.CurrentState == state;

        protected virtual void InitializeStates()
        {
        }

        protected virtual void UpdateState()
        {
        }
    }
}
