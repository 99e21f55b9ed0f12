/*
 * Scene-object actor that requires six sibling components and plays its fade-out through a
 * character component set from outside. SetUpComponent has to run before PlayFadeOutAnimation,
 * which otherwise dereferences a null field.
 */
using UnityEngine;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Helpers;
using Branevia.Pepe.Core.Audio;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Actors
{
    /// <summary>
    /// Unity's RequireComponent takes at most three types, so two attributes are needed; Unity adds
    /// any missing ones when SceneActor is added.
    /// </summary>
    [RequireComponent(typeof(SubHelperContainerComponent),
                      typeof(AnimationComponent),
                      typeof(CharacterComponent))]
    [RequireComponent(typeof(PepeSoundDispatcher),
                      typeof(EventDispatcherComponent),
                      typeof(FollowerComponent))]
    public class SceneActor : BaseSceneObject
    {
        private ICharacterComponent _characterComponent;

        public void PlayFadeOutAnimation()
        {
            _characterComponent.PlayFadeOutAnimation(GameObject.transform, Layer);
        }
        
        public void SetUpComponent(ICharacterComponent characterComponent)
        {
            _characterComponent = characterComponent;
        }
    }
}
