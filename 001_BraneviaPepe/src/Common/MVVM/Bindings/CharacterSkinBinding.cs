/*
 * Builds and shows a character model for a bound character-and-skin value, with a loading object
 * shown while the build runs. SetValue asks the resolved CharacterObjectFactoryUnlock service for
 * a build. OnCharLoaded receives the finished handle, passes it to AttackerDefenderLoadHelper and
 * refreshes a child CharacterEvolutionRTT. The shared state is the handle in
 * _characterInstanceHandle. A null value or disabling frees the handle one frame later, and a
 * repeated skin id with a live handle only refreshes the render texture.
 */
using Branevia.Pepe.Business.UI.CharacterEvolution;
using Branevia.Pepe.Common.CharacterBuild;
using Branevia.Pepe.Common.MVVM.Attributes;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Util;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
    /// <summary>
    /// The bound value holds the character to build, the skin id passed to the factory, and the
    /// locked flag forwarded to the render texture.
    /// </summary>
    public class CharacterSkinInfo
    {
        public GICharacter Character;
        public int SkinId;
        public bool IsLocked;
    }

    [BindingTypes(typeof(CharacterSkinInfo))]
    public class CharacterSkinBinding : Binding
    {
        public GameObject LoadingObject;
        public Transform CharacterParent;

        [Header("RTT options")]
        public Camera LocalCamera;
        public bool CharacterLayer;

        private ICharacterInstanceHandle _characterInstanceHandle;
        private CharacterSkinInfo _skinInfo;

        /// <summary>
        /// The loading object starts hidden each time the binding is enabled.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            LoadingObject.SetActive(false);
        }

        protected override void SetValue(object obj)
        {
            LoadingObject.SetActive(false);
            var newCharSkinInfo = (CharacterSkinInfo)obj;
            // A null value forgets the stored info and releases any built instance.
            if (newCharSkinInfo == null)
            {
                _skinInfo = null;
                FreeCharacterInstance();
                return;
            }

            // The same skin id with a live handle skips the rebuild and only pushes the locked
            // flag again.
            if (_skinInfo != null && newCharSkinInfo.SkinId == _skinInfo.SkinId && _characterInstanceHandle != null)
            {
                UpdateRtt();
                return;
            }

            _skinInfo = newCharSkinInfo;

            // Builds go under this object when no parent is assigned in the inspector; the field
            // is overwritten, so later builds reuse it.
            if (CharacterParent == null)
            {
                CharacterParent = transform;
            }

            // A null Character keeps the new info but starts no build.
            if (_skinInfo.Character != null)
            {
                var characterObjectFactoryUnlock = ServiceFactory.Instance.Resolve<CharacterObjectFactoryUnlock>();
                // CharacterLayer chooses between the factory's character layer and its UI layer
                // for the built model.
                int layer = CharacterLayer ? characterObjectFactoryUnlock.CharacterLayer : characterObjectFactoryUnlock.UILayer;

                LoadingObject.SetActive(true);

                // The returned handle is stored at once; the loaded instance arrives through the
                // OnCharLoaded callback.
                _characterInstanceHandle = characterObjectFactoryUnlock.BuildCharacter(_skinInfo.Character.Id, OnCharLoaded, CharacterParent, layer, _skinInfo.SkinId);
            }
        }

        private void OnCharLoaded(ICharacterInstanceHandle newCharacterInstanceHandle)
        {
            LoadingObject.SetActive(false);

            // If the binding was cleared or disabled while loading, the stored handle is freed
            // instead of the result being shown.
            if (_skinInfo == null || _skinInfo.Character == null)
            {
                FreeCharacterInstance();
                return;
            }

            // When the helper returns false, the method stops here and leaves the render texture
            // untouched.
            if (!AttackerDefenderLoadHelper.ProcessCharacterInstance(_skinInfo.Character.Id, newCharacterInstanceHandle, ref _characterInstanceHandle, LocalCamera))
            {
                return;
            }

            UpdateRtt();
        }

        /// <summary>
        /// Finds the first CharacterEvolutionRTT on this object or its children, copies the locked
        /// flag to it and asks it to redraw; nothing happens when there is none.
        /// </summary>
        private void UpdateRtt()
        {
            var charEvolutionRTT = GetComponentInChildren<CharacterEvolutionRTT>();
            if (charEvolutionRTT == null)
            {
                return;
            }

            charEvolutionRTT.IsCharacterLocked = _skinInfo.IsLocked;
            charEvolutionRTT.UpdateRTT(null);
        }

        /// <summary>
        /// Nulling the field before the deferred call means later SetValue calls see no live handle
        /// and start a fresh build.
        /// </summary>
        private void FreeCharacterInstance()
        {
            if (_characterInstanceHandle != null)
            {
                // Freeing waits one frame, and the handle to free is taken now.
                var handleToFree = _characterInstanceHandle;
                _characterInstanceHandle = null;
                EventProxy.InvokeNextFrame(() =>
                {
                    AttackerDefenderLoadHelper.FreeCharacter(handleToFree);
                });
            }
        }

        /// <summary>
        /// Disabling drops both the instance and the stored info, so setting the same value after
        /// re-enabling builds the character again.
        /// </summary>
        protected override void OnDisable()
        {
            FreeCharacterInstance();
            _skinInfo = null;
            LoadingObject.SetActive(false);
        }
    }
}
