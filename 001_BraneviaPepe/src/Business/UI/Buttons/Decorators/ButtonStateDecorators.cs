/*
 * Two click decorators that differ in ordering. The message one raises its stored message before
 * passing the click inward. The UI-state one passes the click inward first and then changes the UI
 * state.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.UI.Buttons.Decorators.Base;
using Branevia.Pepe.Common.FSM;
using Branevia.UI.Base;

namespace Branevia.Pepe.Business.UI.Buttons.Decorators
{
    public class RaiseMessageButtonStateDecorator<T> : ButtonStateDecorator
    {
        private readonly T _message;

        public RaiseMessageButtonStateDecorator(T message, IState state = null) 
            : base(state)
        {
            _message = message;
        }

        public override void Click()
        {
            // Raised before the inner states react, so listeners see the message first.
            MessageRouter.RaiseMessage(_message);
            base.Click();
        }
    }

    public class ChangeUIStateButtonStateDecorator : ButtonStateDecorator
    {
        private readonly string _uiState;

        public ChangeUIStateButtonStateDecorator(string uiState, IState state = null)
            : base(state)
        {
            _uiState = uiState;
        }

        public override void Click()
        {
            base.Click();
            UIManager.Instance.ChangeState(_uiState);
        }
    }
}
