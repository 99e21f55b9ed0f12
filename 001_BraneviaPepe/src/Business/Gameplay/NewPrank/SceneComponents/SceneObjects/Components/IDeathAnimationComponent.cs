/*
 * Declares the death-animation counterpart of ICharacterComponent: each interface's SetUpComponent
 * receives the other, and the fade here takes only a layer.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components
{
    public interface IDeathAnimationComponent
    {
        void SetUpComponent(ICharacterComponent character);

        void PlayFadeOutAnimation(int layer);

        GameObject GetGameObject();
    }
}
