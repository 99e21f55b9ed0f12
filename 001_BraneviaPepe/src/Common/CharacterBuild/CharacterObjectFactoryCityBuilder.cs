/*
 * Sets up a character for the city-building view. The factory disables its shadow, hides its
 * renderers and adds CityCharacterControl and a destroy hook. It then runs two loads in parallel:
 * a notification prefab that is parented under the character, and the city-builder animator
 * override. When the override finishes, the character gets its eye animation, is shown, and is
 * handed to the caller. The two load callbacks share the captured locals hasSetCityBuilderOverride
 * and characterNotificationGameObject. Whichever of them finishes second activates the
 * notification.
 */
using Branevia.Pepe.Business.Gameplay.CityBuilding.Characters;
using Branevia.Pepe.Business.UI.CityBuilding;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.Character;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Misc;
using System;
using Branevia.Pepe.Common.Assets;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Common.CharacterBuild
{
    public class CharacterObjectFactoryCityBuilder : CharacterObjectFactoryBase<Transform>
    {
        public CharacterObjectFactoryCityBuilder() : base()
        {
        }

        protected override void ProcessInstance(string id, CharacterInstanceHandle characterInstanceHandle, Transform parameters, Action<ICharacterInstanceHandle> callback)
        {
            // Captured by both closures below. Each completion handler sets its own half and then
            // checks whether both are ready.
            var hasSetCityBuilderOverride = false;
            GameObject characterNotificationGameObject = null;
            GameObject instance = characterInstanceHandle.Instance;

            DisableComponents(instance);
            HideInstance(instance);
            
            // The display name is looked up for the eye animation and for log messages.
            var characterName = ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemById(id, GameItemType.Character).Name;
           
            IAssetHandle characterNotificationAsset = AssetBundleLoadFacade.AssetLoader.LoadAssetAsync(
                "Assets/UI/Prefabs/character_notifications.prefab",
                (assetHandle) =>
                {
                    // When the notification asset is missing, the failure is logged and the asset
                    // unloaded, but the character still finishes building without a notification.
                    if (assetHandle.Asset == null)
                    {
                        Debug.LogError("Could not load character notification prefab for character " +
                                       characterName);
                        assetHandle.Unload();
                        return;
                    }

                    GameObject assetPrefab = (GameObject)assetHandle.Asset;
                    if (assetPrefab.GetComponent<CityEventStatusItem>() == null)
                    {
                        assetHandle.Unload();
                        return;
                    }

                    // Deactivates the loaded prefab itself so that the copy instantiated from it
                    // starts inactive, staying hidden until TryShowCharacterNotificationsInstance
                    // activates it.
                    assetPrefab.SetActive(false);

                    var statusPrefab = assetPrefab.GetComponent<CityEventStatusItem>();
                    if (statusPrefab == null)
                    {
                        assetHandle.Unload();
                        return;
                    }

                    GameObject characterNotificationInstance =
                        GameObject.Instantiate<GameObject>(assetPrefab);

                    // Registered with the loader so that FreeNotification can balance it with
                    // FreeInstance.
                    AssetBundleLoadFacade.AssetLoader.RegisterInstance(assetHandle,
                        characterNotificationInstance);

                    characterNotificationGameObject = characterNotificationInstance;

                    // Wrapping the notification in a handle lets the character handle's Free
                    // release it through FreeNotification before the character itself is
                    // destroyed.
                    var characterNotificationHandle = new NotificationHandle(characterNotificationInstance,
                        FreeNotification);
                    characterInstanceHandle.AddInstanceHandle(characterNotificationHandle);

                    characterNotificationInstance.GetComponent<CityEventStatusItem>().SetEntityItemId(id);
                    // With worldPositionStays false, the prefab's local transform is kept relative
                    // to the character.
                    characterNotificationInstance.transform.SetParent(instance.transform, false);                    
                    
                    // If the animator override already completed, the flag is true and the
                    // notification shows now. Otherwise the override callback shows it later.
                    TryShowCharacterNotificationsInstance(characterNotificationGameObject, hasSetCityBuilderOverride);
                }, "ui/prefabs/notifications");


            characterInstanceHandle.AddAssetHandle(characterNotificationAsset);

            instance.AddComponent<CityCharacterControl>();
            // Destroying the GameObject from outside frees the handle. When release is started by
            // Free instead, the resulting Destroy calls Free again, which returns early because
            // _wasFreed is already set.
            instance.AddComponent<OnDestroyCharacterHelper>().OnBeingDestroyed = _ => characterInstanceHandle.Free();

            Animator instanceAnimator = instance.GetComponent<Animator>();
            if (instanceAnimator == null)
            {
                // A missing Animator is only logged. The null value is still passed to the
                // override request.
                Debug.LogError("Animator is null when processing City Builder instance for " + instance.name);
            }

            AssetFacade assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();
            // Runs when the override is ready. The character becomes visible and is returned to
            // the caller only at this point.
            IAssetHandle animatorOverrideHandle = assetFacade.SetCityBuilderCharacterAnimatorOverride(instanceAnimator, id, () =>
            {
                IAssetHandle eyeAnimationAsset = assetFacade.AttachEyeAnimation(characterName, instance);
                characterInstanceHandle.AddAssetHandle(eyeAnimationAsset);

                ShowInstance(instance);

                callback(characterInstanceHandle);

                // Set after the caller's callback, then the notification is activated if it has
                // already been instantiated.
                hasSetCityBuilderOverride = true;

                TryShowCharacterNotificationsInstance(characterNotificationGameObject, hasSetCityBuilderOverride);
            });

            characterInstanceHandle.AddAssetHandle(animatorOverrideHandle);
        }

        private static void FreeNotification(NotificationHandle notificationHandle)
        {
            AssetBundleLoadFacade.AssetLoader.FreeInstance(notificationHandle.Instance);
            UnityEngine.Object.Destroy(notificationHandle.Instance);
        }

        /// <summary>
        /// Disables the first active Shadow found in the hierarchy, if there is one. Other Shadow
        /// components are left alone.
        /// </summary>
        private static void DisableComponents(GameObject instance)
        {
            var characterShadow = instance.GetComponentInChildren<Shadow>();

            if (characterShadow && characterShadow.enabled)
            {
                characterShadow.enabled = false;
            }
        }

        private static void TryShowCharacterNotificationsInstance(GameObject characterNotificationsGameObject,
            bool setCityBuilderCharacterAnimatorOverrideDone)
        {
            if (setCityBuilderCharacterAnimatorOverrideDone && characterNotificationsGameObject)
            {
                characterNotificationsGameObject.SetActive(true);
            }
        }


        /// <summary>
        /// Per-notification handle that lets the character handle release the notification
        /// instance.
        /// </summary>
        private class NotificationHandle : IInstanceHandle<GameObject>
        {
            private Action<NotificationHandle> _freeMethod;
            /// <summary>
            /// The static counter is shared by every NotificationHandle, so ids run "0", "1", "2"
            /// and so on across all characters.
            /// </summary>
            private static int _id;
            private bool _wasFreed;

            public NotificationHandle(GameObject instance, Action<NotificationHandle> freeMethod)
            {
                var id = _id++;
                Id = id.ToString();
                Instance = instance;
                _freeMethod = freeMethod;
            }

            public string Id { get; private set; }

            public GameObject Instance { get; private set; }

            /// <summary>
            /// Idempotent in the same way as CharacterInstanceHandle.Free: the free method runs
            /// once, then the references are cleared.
            /// </summary>
            public void Free()
            {
                if (_wasFreed)
                {
                    return;
                }
                _wasFreed = true;

                _freeMethod(this);
                _freeMethod = null;

                Id = null;
                Instance = null;
            }
        }
    }
}
