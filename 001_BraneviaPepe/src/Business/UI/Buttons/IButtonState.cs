/*
 * A state machine state, with Enter and Exit from IState, that also handles a click.
 */
using Branevia.Pepe.Common.FSM;

namespace Branevia.Pepe.Business.UI.Buttons
{
    public interface IButtonState  : IState
    {
        void Click();
    }
}
