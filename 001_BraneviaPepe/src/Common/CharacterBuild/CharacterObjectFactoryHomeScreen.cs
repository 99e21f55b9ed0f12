/*
 * Prepares a character for the home screen. The factory places it at the origin of the caller's
 * root transform and hides it until the city-builder animator override completes. It then attaches
 * the eye animation, shows the character and invokes the callback. It also adds interaction and
 * movement components, whose walk speed starts at zero and is filled in asynchronously by the
 * character facade.
 */
using Branevia.Pepe.Business.Gameplay.HomeScreen.CharacterSlots;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.Character;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Frictionless;
using UnityEngine;
using System;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;

namespace Branevia.Pepe.Common.CharacterBuild
{
    internal class CharacterObjectFactoryHomeScreen : CharacterObjectFactoryBase<Transform>
    {
        public CharacterObjectFactoryHomeScreen() : base()
        {
        }

        protected override void ProcessInstance(string id, CharacterInstanceHandle instanceHandle, Transform rootObj,
            Action<ICharacterInstanceHandle> callback)
        {
            var instance = instanceHandle.Instance;
            // Uses the Animator cached by SetInstance. A missing Animator is only logged, and null
            // is still passed to the override request.
            var instanceAnimator = instanceHandle.Animator;

            if (instanceAnimator == null)
            {
                Debug.LogError("Animator is null when processing Home Screen instance for " + instance.name);
            }

            HideInstance(instance);

            var characterName = ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemById(id, GameItemType.Character).Name;

            // Zeroed in world space while the object sits under the container. Parenting with
            // worldPositionStays false then carries the local values over to rootObj.
            instance.transform.SetPositionAndRotation(Vector3.zero, Quaternion.identity);
            instance.transform.SetParent(rootObj, false);

            // The home screen uses the same override as the city builder.
            IAssetHandle animatorOverrideHandle = _assetFacade.SetCityBuilderCharacterAnimatorOverride(instanceAnimator,
                id,
                () =>
                {
                    IAssetHandle eyeAnimationAsset = _assetFacade.AttachEyeAnimation(
                        characterName,
                        instance
                    );
                    instanceHandle.AddAssetHandle(eyeAnimationAsset);

                    ShowInstance(instance);

                    callback(instanceHandle);
                });

            instanceHandle.AddAssetHandle(animatorOverrideHandle);

            instance.AddComponent<OnDestroyCharacterHelper>().OnBeingDestroyed = _ => instanceHandle.Free();

            var characterInteraction = instance.AddComponent<HomeScreenCharacterInteraction>();
            characterInteraction.Id = id;

            var controller = instance.AddComponent<HomeScreenCharacterController>();
            // Held at zero so that the character stands still until OnGetCharacterWalkSpeed
            // supplies the real speed.
            controller.Speed = 0;

            ServiceFactory.Instance.Resolve<CharacterFacade>()
                .GetCharacterWalkSpeed(characterName, id, controller, OnGetCharacterWalkSpeed);
        }

        /// <summary>
        /// The context is the controller passed above. If it is not a
        /// HomeScreenCharacterController, or has been destroyed by the time the speed arrives, the
        /// speed is ignored.
        /// </summary>
        private static void OnGetCharacterWalkSpeed(object context, float walkSpeed)
        {
            var characterController = context as HomeScreenCharacterController;
            
            if (characterController != null)
            {
                characterController.Speed = walkSpeed;
            }
        }
    }
}
