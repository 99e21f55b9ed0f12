/*
 * Declares a component that exposes its sub-helpers as a dictionary keyed by string.
 */
using System.Collections.Generic;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components
{
    public interface ISubHelperContainerComponent : ISceneComponent
    {
        Dictionary<string, IHelperComponent> SubHelpers { get; }
    }
}
