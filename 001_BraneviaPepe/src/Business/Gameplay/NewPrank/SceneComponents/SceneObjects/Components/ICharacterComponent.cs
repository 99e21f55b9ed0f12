/*
 * Declares a character component that is not an ISceneComponent. SetUpComponent gives it its
 * death-animation and follower components, and it can fade out on a given layer and hide its mesh.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components
{
	public interface ICharacterComponent
	{
	    Transform Transform { get; }

		void SetUpComponent(IDeathAnimationComponent component, FollowerComponent followerComponent);

		void PlayFadeOutAnimation(Transform characterTransform, int layer);

		void HideCharacterMesh();

	}
}
