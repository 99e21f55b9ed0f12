/*
 * Declares a scene component that accepts string commands through SendCommand.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components
{
    public interface IEventDispatcherComponent : ISceneComponent
    {
        void SendCommand(string command);
    }
}
