using Branevia.Util;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components
{
    /// <summary>
    /// The effect that replaces a knocked-out character: it shows on the character's layer and
    /// hides the character.
    /// </summary>
    public class DeathAnimationComponent : MonoBehaviour, IDeathAnimationComponent
    {
        private ICharacterComponent _character;

        public void SetUpComponent(ICharacterComponent character)
        {
            _character = character;
        }

        public void PlayFadeOutAnimation(int layer)
        {
            GameObjectUtils.SetLayerRecursive(gameObject, layer);
            gameObject.SetActive(true);
            _character?.HideCharacterMesh();
        }

        public GameObject GetGameObject()
        {
            return gameObject;
        }
    }
}
