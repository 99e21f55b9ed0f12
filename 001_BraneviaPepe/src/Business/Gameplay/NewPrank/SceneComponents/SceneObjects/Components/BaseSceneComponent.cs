using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components
{
    /// <summary>
    /// A component of a battle scene object; its scene object is the nearest one on its own object
    /// or above it, so the nodes of a character belong to the character.
    /// </summary>
    public abstract class BaseSceneComponent : MonoBehaviour, ISceneComponent
    {
        public ISceneObject SceneObject => GetComponentInParent<ISceneObject>();
    }
}
