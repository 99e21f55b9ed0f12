namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components
{
    /// <summary>
    /// A helper on a node of a character (its camera spot, effect spots, prop spot).
    /// </summary>
    public interface ISubHelperComponent : IHelperComponent
    {
    }
}
