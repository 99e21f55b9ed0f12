/*
 * Behaves exactly like HelperComponent and adds only the ISubHelperComponent interface.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components
{
    public class SubHelperComponent : HelperComponent, ISubHelperComponent
    {
    }
}
