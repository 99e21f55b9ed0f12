/*
 * Prepares a character for the gacha screen. It hides the instance, parents it under the caller's
 * transform at the caller's scale, and requests the gacha animator override. When that override
 * completes, it attaches the eye animation, shows the character and invokes the callback.
 */
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.Character;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using System;
using Frictionless;

namespace Branevia.Pepe.Common.CharacterBuild
{
    /// <summary>
    /// Placement data for the gacha factory. ObjectParent receives the instance with
    /// worldPositionStays false, and LocalScale is applied after the parenting.
    /// </summary>
    public class GachaCharacterObjectInfo
    {
        public UnityEngine.Vector3 LocalScale;
        public UnityEngine.Transform ObjectParent;
    }

    internal class CharacterObjectFactoryGacha : CharacterObjectFactoryBase<GachaCharacterObjectInfo>
	{
		public CharacterObjectFactoryGacha() : base()
		{
		}

        protected override void ProcessInstance(string characterId, CharacterInstanceHandle instanceHandle, GachaCharacterObjectInfo objectInfo,
            Action<ICharacterInstanceHandle> callback)
        {
            UnityEngine.GameObject instance = instanceHandle.Instance;
            HideInstance(instance);
            var characterName = ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemById(characterId, GameItemType.Character).Name;

            instance.transform.SetParent(objectInfo.ObjectParent, false);
            instance.transform.localScale = objectInfo.LocalScale;

            UnityEngine.Animator instanceAnimator = instance.GetComponent<UnityEngine.Animator>();
            // Everything visible waits for this completion, so the character is never shown with
            // the default animator.
            IAssetHandle setAnimatorOverrideHandle = ServiceFactory.Instance.Resolve<AssetFacade>().SetGachaCharacterAnimatorOverride(instanceAnimator, characterId, () =>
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

            // Destroying the GameObject frees the handle, which unloads the override and
            // eye-animation assets added above.
            instance.AddComponent<OnDestroyCharacterHelper>().OnBeingDestroyed = _ => instanceHandle.Free();
        }
    }
}
