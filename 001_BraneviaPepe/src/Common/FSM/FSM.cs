namespace Branevia.Pepe.Common.FSM
{
    /// <summary>
    /// Holds one state at a time: changing to another leaves the current one, then enters the new one.
    /// </summary>
    public class FSM
    {
        public IState CurrentState { get; private set; }

        public void ChangeStateTo(IState newState)
        {
            if (CurrentState == newState)
            {
                return;
            }

            if (CurrentState != null)
            {
                CurrentState.Exit();
            }

            CurrentState = newState;

            if (CurrentState != null)
            {
                CurrentState.Enter();
            }
        }
    }
}
