/*
 * Supplies the gacha screen with three kinds of cached objects, each through its own
 * GachaAssetLoader keyed by a GachaImpl field. Wheel prefabs are keyed by Gacha, side-button
 * sprites by ButtonImage and characters by CharacterGameItemId. Wheels are loaded from asset
 * bundles and instantiated. Sprites are made by AssetFacade from the same kind of loaded handle.
 * Characters are built by the gacha character factory with the parameters given at construction.
 * The Try methods only read the caches, the Load methods fill them asynchronously, and the Unload
 * methods release them.
 */
using Branevia.Pepe.Business.Gameplay.Gacha.Setup;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.CharacterBuild;
using System;
using UnityEngine;
using Frictionless;
using UnityEngine.U2D;

namespace Branevia.Pepe.Business.Gameplay.Gacha
{
    public class GachaAssetsProvider : IGachaAssetsProvider
    {
        private readonly GachaAssetLoader<GameObject, IAssetHandle> _wheelObjects;
        private readonly GachaAssetLoader<Sprite, IAssetHandle> _sideButtonImages;
        private readonly GachaAssetLoader<GameObject, ICharacterInstanceHandle> _characterObjects;
        /// <summary>
        /// Passed to every character build.
        /// </summary>
        private readonly GachaCharacterObjectInfo _loadCharacterParameters;

        public GachaAssetsProvider(GachaCharacterObjectInfo loadCharacterParameters)
        {
            _loadCharacterParameters = loadCharacterParameters;
            _wheelObjects = new GachaAssetLoader<GameObject, IAssetHandle>(LoadGameObject, CreateUnityObject, DestroyUnityObject, FreeObjectReference);
            // AssetFacade creates the sprites, destroying one runs no code, and the bundle handle
            // is released through FreeObjectReference.
            _sideButtonImages = new GachaAssetLoader<Sprite, IAssetHandle>(LoadGameObject, ServiceFactory.Instance.Resolve<AssetFacade>().CreateSprite, DestroySprite, FreeObjectReference);
            // Character instances come straight from the build handle, and cleanup of the
            // character runs through Free on that handle.
            _characterObjects = new GachaAssetLoader<GameObject, ICharacterInstanceHandle>(LoadCharacter, CreateCharacter, DestroyCharacter, FreeCharacterReference);
        }

        private static void FreeCharacterReference(ICharacterInstanceHandle characterInstance)
        {
            characterInstance.Free();
        }

        private static void FreeObjectReference(IAssetHandle loadedasset)
        {
            loadedasset.Unload();
        }
		
        private static void DestroyCharacter(GameObject instance)
        {
        }
		
        private static void DestroySprite(Sprite instance)
        {
        }

        /// <summary>
        /// Destroys the instance and tells AssetFacade to drop the record that CreateUnityObject
        /// registered for it.
        /// </summary>
        private static void DestroyUnityObject(UnityEngine.Object instance)
        {
            UnityEngine.Object.Destroy(instance);
            ServiceFactory.Instance.Resolve<AssetFacade>().FreeInstance(instance);
        }

        private static GameObject CreateUnityObject(IAssetHandle loadedObjectHandle)
        {
            // Each wheel is a fresh copy of the bundle prefab, registered with AssetFacade against
            // the handle it came from.
            var obj = UnityEngine.Object.Instantiate(loadedObjectHandle.Asset) as GameObject;
            ServiceFactory.Instance.Resolve<AssetFacade>().RegisterInstance(loadedObjectHandle, obj);
            return obj;
        }

        private static GameObject CreateCharacter(ICharacterInstanceHandle character)
        {
            return character.Instance;
        }

        private static IAssetHandle LoadGameObject(string assetPath, Action<IAssetHandle> callback)
        {
            // Asynchronous load: the handle reaches GachaAssetLoader through the callback, and the
            // loader does not use the returned handle.
            return AssetBundleLoadFacade.AssetLoader.LoadAssetAsync(assetPath, callback);
        }

        private ICharacterInstanceHandle LoadCharacter(string characterName, Action<ICharacterInstanceHandle> callback)
        {
            var builder = ServiceFactory.Instance.Resolve<CharacterObjectFactoryGacha>();
            // The character name passed in is the CharacterGameItemId, and the character is built
            // on the factory's UI layer.
            return ServiceFactory.Instance.Resolve<CharacterObjectFactoryGacha>().BuildCharacter(characterName,
                callback, _loadCharacterParameters, builder.UILayer);
        }

        public bool TryGetCharacterAsset(GachaImpl gachaImpl, out GameObject character)
        {
            character = _characterObjects.GetAsset(gachaImpl.CharacterGameItemId);
            return character != null;
        }

        public bool TryGetSideButtonImage(GachaImpl gachaImpl, out Sprite image)
        {
            image = _sideButtonImages.GetAsset(gachaImpl.ButtonImage);
            return image != null;
        }

        public void LoadSideButtonImage(GachaImpl gachaImpl, Action<GachaImpl, Sprite> callback)
        {
            // A cached sprite is returned synchronously, before any load starts.
            if(TryGetSideButtonImage(gachaImpl, out var image))
            {
                callback(gachaImpl, image);
                return;
            }

            // The loaded sprite argument is ignored, and SendSideButtonCallback reads the cache
            // instead.
            _sideButtonImages.LoadAsset(gachaImpl.ButtonImage, obj => SendSideButtonCallback(gachaImpl, callback));
        }

        private void SendSideButtonCallback(GachaImpl gachaImpl, Action<GachaImpl, Sprite> callback)
        {
            // The caller is called back only if the cache still holds the sprite at this point.
            var obj = _sideButtonImages.GetAsset(gachaImpl.ButtonImage);
            if (obj != null)
            {
                callback(gachaImpl, obj);
            }
        }

        public bool TryGetWheelAssets(GachaImpl gachaImpl, out GameObject roulette)
        {
            roulette = _wheelObjects.GetAsset(gachaImpl.Gacha);
            return roulette != null;
        }

        public void LoadWheelObject(GachaImpl gachaImpl, Action<GachaImpl, GameObject> callback)
        {
            if(TryGetWheelAssets(gachaImpl, out var roulette))
            {
                callback(gachaImpl, roulette);
                return;
            }
            // Same pattern as the side button: the result is read again from the wheel cache
            // before the caller is told.
            _wheelObjects.LoadAsset(gachaImpl.Gacha, obj => SendWheelObjectCallback(gachaImpl, callback));
        }

        private void SendWheelObjectCallback(GachaImpl gachaImpl, Action<GachaImpl, GameObject> callback)
        {
            var objGacha = _wheelObjects.GetAsset(gachaImpl.Gacha);
            if (objGacha != null)
            {
                callback(gachaImpl, objGacha);
            }
        }

        public void LoadCharacter(GachaImpl gachaImpl, Action<GachaImpl, GameObject> callback)
        {
            // There is no cache check here, but GachaAssetLoader hands back a cached character
            // synchronously when one is present.
            _characterObjects.LoadAsset(gachaImpl.CharacterGameItemId, character => callback(gachaImpl, character));
        }

        public void UnloadCachedCharacters(GachaImpl currentGacha)
        {
            // Keeps the current gacha's character, if a gacha is given, and discards every other
            // cached character.
            _characterObjects.DestroyDisposableObjects(currentGacha?.CharacterGameItemId);
        }

        public void UnloadCachedWheels(GachaImpl currentGacha)
        {
            _wheelObjects.DestroyDisposableObjects();
        }

        public void UnloadSideButtonImages()
        {
            _sideButtonImages.DestroyDisposableObjects();
        }

        /// <summary>
        /// Releases all three caches, sparing only the current gacha's character; with the default
        /// null, nothing is spared.
        /// </summary>
        public void UnloadTemporaryAssets(GachaImpl currentGacha = null)
        {
            UnloadCachedWheels(currentGacha);
            UnloadCachedCharacters(currentGacha);
            UnloadSideButtonImages();
        }
    }
}
