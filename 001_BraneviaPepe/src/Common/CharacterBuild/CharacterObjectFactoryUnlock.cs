/*
 * Prepares a character for the unlock view. It resets the character's pose, parents it under the
 * caller's root, and hides it until the unlocking animator override completes. It then attaches
 * the eye animation, shows the character and hands it back. Destroying the GameObject frees the
 * handle.
 */
using System;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.Character;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Common.CharacterBuild
{
	internal class CharacterObjectFactoryUnlock : CharacterObjectFactoryBase<Transform>
	{
		public CharacterObjectFactoryUnlock() : base()
		{
		}

        protected override void ProcessInstance(string id, CharacterInstanceHandle instanceHandle, Transform rootObj, Action<ICharacterInstanceHandle> callback)
        {
            GameObject instance = instanceHandle.Instance;
            HideInstance(instance);
            var characterName = ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemById(id, GameItemType.Character).Name;

            instance.transform.SetPositionAndRotation(Vector3.zero, Quaternion.identity);
            instance.transform.SetParent(rootObj, false);

            Animator instanceAnimator = instance.GetComponent<Animator>();
            // The override handle is added after the request so that Free unloads it. The
            // eye-animation handle joins the same list inside the completion callback.
            IAssetHandle setAnimatorOverrideHandle = _assetFacade.SetUnlockingCharacterAnimatorOverride(instanceAnimator, id, () =>
            {
                IAssetHandle eyeAnimationAsset = _assetFacade.AttachEyeAnimation(
                    characterName,
                    instance
                );
                instanceHandle.AddAssetHandle(eyeAnimationAsset);

                ShowInstance(instance);

                callback(instanceHandle);
            });

            instanceHandle.AddAssetHandle(setAnimatorOverrideHandle);

            instance.AddComponent<OnDestroyCharacterHelper>().OnBeingDestroyed = _ => instanceHandle.Free();
        }
    }
}
