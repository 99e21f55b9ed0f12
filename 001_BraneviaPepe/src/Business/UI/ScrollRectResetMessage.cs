/*
 * Asks ScrollRectReset listeners to reset their position and switch scrolling.
 */
namespace Branevia.Pepe.Business.UI
{
    public class ScrollRectResetMessage
    {
        public bool EnableScrollMovement;
        public bool ResetScrollPosition;
    }
}
