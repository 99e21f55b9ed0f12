/*
 * An empty Unity component: its only effect is that Unity also requires a BaseSceneObject and an
 * EventDispatcherComponent on the same GameObject.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents
{
    [RequireComponent(
        typeof(BaseSceneObject),
        typeof(EventDispatcherComponent))]
    public class CommandInjector : MonoBehaviour
    {
    }
}
