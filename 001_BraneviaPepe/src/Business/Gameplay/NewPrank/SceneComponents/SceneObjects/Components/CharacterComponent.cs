using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components
{
    /// <summary>
    /// A character in the battle scene, with the death effect played when it is knocked out.
    /// </summary>
    public class CharacterComponent : MonoBehaviour, ICharacterComponent
    {
        private IDeathAnimationComponent _deathAnimation;
        private FollowerComponent _follower;

        public Transform Transform => transform;

        public void SetUpComponent(IDeathAnimationComponent component, FollowerComponent followerComponent)
        {
            _deathAnimation = component;
            _follower = followerComponent;
        }

        /// <summary>
        /// The death effect goes to where the character stands and plays on the given layer.
        /// </summary>
        public void PlayFadeOutAnimation(Transform characterTransform, int layer)
        {
            if (_deathAnimation == null)
            {
                HideCharacterMesh();
                return;
            }

            Transform effectTransform = _deathAnimation.GetGameObject().transform;
            effectTransform.position = characterTransform.position;
            effectTransform.rotation = characterTransform.rotation;
            _deathAnimation.PlayFadeOutAnimation(layer);
        }

        public void HideCharacterMesh()
        {
            foreach (Renderer characterRenderer in GetComponentsInChildren<Renderer>())
            {
                characterRenderer.enabled = false;
            }
        }
    }
}
