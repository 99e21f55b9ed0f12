/*
 * Loads a character prefab by id and skin, instantiates it under a shared persistent container,
 * and passes it to a subclass's ProcessInstance to finish setup. BuildCharacter returns a
 * CharacterInstanceHandle at once. When the load completes, control runs through
 * OnCharacterAssetLoaded and InstantiatePrefab, which fill the handle before the subclass sees it.
 * The handle collects the asset and instance handles added to it. Its Free calls back into
 * OnInstanceHandleReleased, which releases those handles, destroys the GameObject and unloads the
 * voice-over for the id. Subclasses use the shared renderer hide and show helpers to keep the
 * character invisible while its setup finishes.
 */
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.DataStructures;
using JetBrains.Annotations;
using System;
using Branevia.Pepe.Core.Audio;
using Branevia.Util;
using UnityEngine;
using Branevia.Pepe.Common.Character.VO;
using Frictionless;
using Branevia.Pepe.Battle.Common;

namespace Branevia.Pepe.Common.CharacterBuild
{

    /// <summary>
    /// TParams is opaque placement data that is handed unchanged to ProcessInstance.
    /// </summary>
    public abstract class CharacterObjectFactoryBase<TParams> : ICharacterObjectFactory<TParams>
	{
        /// <summary>
        /// Resolved once per closed generic type. LayerMask.NameToLayer returns -1 when no layer
        /// has that name.
        /// </summary>
        private static readonly int _uiLayer = LayerMask.NameToLayer("UI");
        private static readonly int _characterLayer = LayerMask.NameToLayer("Character");

        /// <summary>
        /// Protected so that subclasses can request animator overrides and eye animations from the
        /// same facade.
        /// </summary>
        protected AssetFacade _assetFacade;
        /// <summary>
        /// This is a static field of a generic class, so each TParams gets its own container. The
        /// Transform-based factories share one container, and the Gacha factory has a separate one.
        /// </summary>
        private static Transform _cachedCharacterContainer;


        private VoiceOverLoader _voiceOverLoader;

        protected CharacterObjectFactoryBase()
        {
            // Both services are resolved from the service locator at construction time, so they
            // must be registered before any factory is created.
            _assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();
            _voiceOverLoader = ServiceFactory.Instance.Resolve<VoiceOverLoader>();
        }

        public int UILayer => _uiLayer;

        public int CharacterLayer => _characterLayer;

        /// <summary>
        /// Created lazily and marked DontDestroyOnLoad so it survives scene loads. Unity's
        /// overloaded == also reports a destroyed container as null, which makes the getter build a
        /// fresh one.
        /// </summary>
        private static Transform _characterContainer
        {
            get
            {
                if (_cachedCharacterContainer == null)
                {
                    var objContainer = new GameObject("CharacterContainer");
                    _cachedCharacterContainer = objContainer.transform;
                    UnityEngine.Object.DontDestroyOnLoad(objContainer);
                }
                return _cachedCharacterContainer;
            }
        }


        ~CharacterObjectFactoryBase()
        {
            _assetFacade = null;
            _voiceOverLoader = null;
        }

        /// <summary>
        /// Build a character object in a "Transform TParams"
        /// we always build it on the CharacterContainer and then reasign its parent
        /// </summary>        
        public ICharacterInstanceHandle BuildCharacter(string id, Action<ICharacterInstanceHandle> callback, [NotNull] TParams parameters, int layer = 0, int skin = 0)
		{
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentNullException(nameof(id));
            }
            
            // Created before the load is requested so that the local completion function can
            // capture it.
            var instanceHandle = new CharacterInstanceHandle(id, OnInstanceHandleReleased);

            IAssetHandle prefabHandle = _assetFacade.GetCharacterPrefab(id, skin, OnAssetLoaded);

            instanceHandle.AddAssetHandle(prefabHandle);
            return instanceHandle;

            // The local function binds the extra arguments so that the loader receives a callback
            // taking only the asset handle.
            void OnAssetLoaded(IAssetHandle assetHandle) =>
                OnCharacterAssetLoaded(assetHandle, instanceHandle, id, parameters, layer, callback);
        }

        /// <summary>
        /// When the loaded asset is not a GameObject (null or another type), the method logs an
        /// error, unloads the asset and calls back with null, and ProcessInstance never runs.
        /// Otherwise the voice-over is loaded before instantiation, matching the UnloadVoiceOver
        /// call on release.
        /// </summary>
        private void OnCharacterAssetLoaded(IAssetHandle assetHandle, CharacterInstanceHandle instanceHandle, string characterId, TParams parameters, int layer, Action<ICharacterInstanceHandle> callback)
        {
            GameObject assetPrefab = assetHandle.Asset as GameObject;

            if (assetPrefab == null)
            {
                Debug.LogError("!!!! No character prefab found for " + characterId);
                assetHandle.Unload();
                callback(null);
                return;
            }

            _voiceOverLoader.LoadVoiceOver(characterId);

            InstantiatePrefab(assetHandle, instanceHandle, characterId, callback, parameters, layer);
        }

		/// <summary>
		/// Runs from CharacterInstanceHandle.Free while its lists are still alive. Child instance
		/// handles, such as notifications parented under the character, are freed first. The
		/// character is then released, and the asset handles are unloaded only after every instance
		/// built from them is gone.
		/// </summary>
		private void OnInstanceHandleReleased(CharacterInstanceHandle instanceHandle)
        {
            if (instanceHandle == null)
            {
                Debug.LogError("Invalid character instance handle");
                return;
            }

			for (int i = 0, iMax = instanceHandle.InstanceHandleList.Count; i < iMax; ++i)
				instanceHandle.InstanceHandleList[i].Free();

			instanceHandle.InstanceHandleList.Clear();

            if (instanceHandle.Instance != null)
            {
                // Object.Destroy is deferred to the end of the frame. Detaching and deactivating
                // the object first removes it from the container and the scene immediately.
                instanceHandle.Instance.transform.SetParent(null);
                instanceHandle.Instance.SetActive(false);

                // Balances the RegisterInstance call made in InstantiatePrefab.
                _assetFacade.FreeInstance(instanceHandle.Instance);
                UnityEngine.Object.Destroy(instanceHandle.Instance);
            }

            for (int i = 0, iMax = instanceHandle.AssetHandleList.Count; i < iMax; ++i)
                instanceHandle.AssetHandleList[i].Unload();

            instanceHandle.AssetHandleList.Clear();

            _voiceOverLoader.UnloadVoiceOver(instanceHandle.Id);
        }
        
		/// <summary>
		/// The prefab is always instantiated under the shared container, and subclasses reparent it
		/// if needed. SetInstance runs before ProcessInstance so that subclasses can read Instance
		/// and the cached Animator.
		/// </summary>
		private void InstantiatePrefab(IAssetHandle assetHandle, CharacterInstanceHandle instanceHandle, string id, Action<ICharacterInstanceHandle> callback, TParams parameters, int layer)
		{
			GameObject instance = (GameObject) UnityEngine.Object.Instantiate(assetHandle.Asset, _characterContainer);

            instance.AddComponent<VoiceOverDispatcher>();

			instance.SetLayerRecursive(layer);			
			_assetFacade.RegisterInstance(assetHandle, instance);
            instanceHandle.SetInstance(instance);

            ProcessInstance(id, instanceHandle, parameters, callback);
        }

        /// <summary>
        /// Only Renderer.enabled is toggled. The GameObject stays active, so components such as the
        /// Animator keep working while the character is hidden.
        /// </summary>
        protected void HideInstance(GameObject instance)
        {
            SetRenderersEnabled(instance, false);
        }

        protected void ShowInstance(GameObject instance)
        {
            SetRenderersEnabled(instance, true);
        }

        /// <summary>
        /// GetComponentsInChildren without includeInactive skips renderers on inactive children, so
        /// those keep their current state.
        /// </summary>
        private void SetRenderersEnabled(GameObject instance, bool enabled)
        {
            Renderer[] renderers = instance.GetComponentsInChildren<Renderer>();
            foreach (Renderer renderer in renderers)
                renderer.enabled = enabled;
        }

        /// <summary>
        /// Owns everything built for one character. Both lists come from a pool and go back to it
        /// in Free.
        /// </summary>
        protected class CharacterInstanceHandle : ICharacterInstanceHandle, IInstanceHandle<GameObject>
        {
            private Action<CharacterInstanceHandle> _freeMethod;
            /// <summary>
            /// Makes Free idempotent. A second call, for example from OnDestroyCharacterHelper
            /// while the release path is destroying the object, returns immediately.
            /// </summary>
            private bool _wasFreed;

            public CharacterInstanceHandle(string id, Action<CharacterInstanceHandle> freeMethod)
            {
                _freeMethod = freeMethod;
                Id = id;
                AssetHandleList = Branevia.Pepe.Battle.Common.PooledList<Branevia.Pepe.Common.AssetBundleSystem.IAssetHandle>.Get();
                InstanceHandleList = Branevia.Pepe.Battle.Common.PooledList<Branevia.Pepe.Common.AssetBundleSystem.IInstanceHandle<UnityEngine.GameObject>>.Get();
            }

            public string Id { get; private set; }

            public GameObject Instance { get; private set; }

            public Animator Animator { get; private set; }

            public System.Collections.Generic.List<IAssetHandle> AssetHandleList { get; private set; }

            public System.Collections.Generic.List<IInstanceHandle<GameObject>> InstanceHandleList { get; private set; }

            /// <summary>
            /// The release callback runs first, while Instance and both lists are still valid. The
            /// fields are cleared and the pooled lists disposed afterwards. After Free the lists
            /// are null, so AddAssetHandle and AddInstanceHandle must not be called on a freed
            /// handle.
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
                Animator = null;

                ((PooledList<IAssetHandle>)AssetHandleList).Dispose();
                ((PooledList<IInstanceHandle<GameObject>>)InstanceHandleList).Dispose();
                AssetHandleList = null;
                InstanceHandleList = null;
            }

            public void SetInstance(GameObject instance)
            {
                Instance = instance;
                // Reads the Animator on the root object only, not on its children.
                Animator = instance.GetComponent<Animator>();
            }

            public void AddAssetHandle(IAssetHandle assetHandle)
            {
                AssetHandleList.Add(assetHandle);
            }

            public void AddInstanceHandle(IInstanceHandle<GameObject> instanceHandle)
            {
                InstanceHandleList.Add(instanceHandle);
            }
        }

        /// <summary>
        /// Receives a handle whose Instance is already under the container, on the chosen layer,
        /// with a VoiceOverDispatcher attached. The subclasses shown hide the instance, start an
        /// animator override and invoke the callback once that override completes.
        /// </summary>
        protected abstract void ProcessInstance(string id, CharacterInstanceHandle instanceHandle, TParams parameters, Action<ICharacterInstanceHandle> callback);
    }
}
