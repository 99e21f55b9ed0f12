using Frictionless;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components
{
    /// <summary>
    /// Hands the commands of a scene object's animation events (e.g. "vfx NAME") to the battle
    /// view, naming the object as their sender.
    /// </summary>
    public class EventDispatcherComponent : BaseSceneComponent, IEventDispatcherComponent
    {
        public void SendCommand(string command)
        {
            ServiceFactory.Instance.Resolve<NewPrankFacade>().PrankView?.HandleCommand(command, SceneObject);
        }
    }
}
