/*
 * A button state decorator that, on click, first passes the click to the wrapped state and then
 * invokes the action given at construction.
 */
using System;
using Branevia.Pepe.Business.UI.Buttons.Decorators.Base;
using Branevia.Pepe.Common.FSM;

namespace Branevia.Pepe.Business.UI.Buttons.Decorators
{
    public class ActionButtonStateDecorator : ButtonStateDecorator
    {
        private readonly Action _action;

        public ActionButtonStateDecorator(Action action, IState state = null)
            : base(state)
        {
            _action = action;
        }

        public override void Click()
        {
            base.Click();
            _action();
        }
    }
}
