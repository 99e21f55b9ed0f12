using Branevia.Pepe.Common.FSM;

namespace Branevia.Pepe.Business.UI.Buttons.Base
{
    /// <summary>
    /// A button state has started waiting (for an answer, an animation); State is the state that
    /// waits.
    /// </summary>
    public class WaitingStateStarted
    {
        public IState State;
    }

    /// <summary>
    /// The wait that WaitingStateStarted announced is over.
    /// </summary>
    public class WaitingStateFinished
    {
        public IState State;
    }
}
