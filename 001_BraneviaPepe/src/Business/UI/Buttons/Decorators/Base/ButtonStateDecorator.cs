/*
 * Base for button decorators. Click passes inward only when the wrapped state implements
 * IButtonState, so the click ends quietly at a plain state or when no state is wrapped.
 */
using Branevia.Pepe.Common.FSM;
using Branevia.Pepe.Common.FSM.Decorators.Base;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

namespace Branevia.Pepe.Business.UI.Buttons.Decorators.Base
{
    public abstract class ButtonStateDecorator : StateDecorator, IButtonState
    {
        protected ButtonStateDecorator(IState state = null)
            : base(state)
        {
        }

        public virtual void Click()
        {
            IButtonState buttonState = _state as IButtonState;
            if (buttonState != null)
            {
                buttonState.Click();
            }
        }
    }
}
