/*
 * Names the active input system (none, home or city) and carries that choice in a message.
 */
namespace Branevia.Pepe.Business.Gameplay.HomeScreen.Transition
{
    public enum InputSystem
    {
        None,
        HomeInput,
        CityInput
    }
    public struct SetInputMessage
    {
        public InputSystem Input;
    }
}
