/*
 * Lets a home screen object take focus, lose focus and be clicked, and exposes an OnClick event.
 */
using System;

namespace Branevia.Pepe.Business.Gameplay.HomeScreen
{
    public interface IHomeScreenInteractable
    {
        event Action OnClick;

        void NotifyFocus();
        void NotifyLostFocus();

        void NotifyClick();
    }
}
