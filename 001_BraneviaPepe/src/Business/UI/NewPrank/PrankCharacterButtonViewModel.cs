/*
 * Places one selection button over each character scene object announced by an
 * AddStatusBarMessage. Each scene object is mapped to its button, so repeat messages add nothing.
 * A button gets the object's identifier and tutorial prefix through SetData and is positioned
 * once, at creation, by converting the object's screen position into the parent rect's local
 * space. Hiding the view stops listening and destroys every button, so the next show starts empty.
 */
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.UI;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Common.MVVM;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.NewPrank
{
    public class PrankCharacterButtonViewModel : ViewModel
    {
        /// <summary>
        ///     Keep character and character selection item map.
        /// </summary>
        private Dictionary<ISceneObject, PrankCharacterButtonItemViewModel> _characterButtonMap;

        /// <summary>
        ///     Prefab to instantiate character button item.
        /// </summary>
        [SerializeField, UsedImplicitlyAttribute]
        private PrankCharacterButtonItemViewModel _prankCharacterButtonItemPrefab;

        /// <summary>
        ///     Parent character button parent.
        /// </summary>
        [SerializeField, UsedImplicitlyAttribute]
        private RectTransform _characterButtonParent;

        /// <summary>
        /// This camera is passed to the screen-to-local conversion when positioning buttons.
        /// </summary>
        [SerializeField, UsedImplicitlyAttribute]
        private Camera _uiCamera;

        /// <summary>
        ///     Create view model instance.
        /// </summary>
        public PrankCharacterButtonViewModel()
        {
        }

        /// <summary>
        ///     Initialize members.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            // The map is created here, so the message handler and RemoveObjects rely on Awake
            // having run.
            _characterButtonMap = new Dictionary<ISceneObject, PrankCharacterButtonItemViewModel>();
        }

        /// <summary>
        ///     View has been shown.
        /// </summary>
        public override void OnShow()
        {
            base.OnShow();
            MessageRouter.AddListener<AddStatusBarMessage>(HandleAddStatusBarMessage);
        }

        /// <summary>
        ///     View has been hide
        /// </summary>
        public override void OnHide()
        {
            base.OnHide();
            MessageRouter.RemoveListener<AddStatusBarMessage>(HandleAddStatusBarMessage);
            RemoveObjects();
        }

        /// <summary>
        ///     Destroy all instantiated items.
        /// </summary>
        private void RemoveObjects()
        {
            foreach (var pair in _characterButtonMap)
            {
                Destroy(pair.Value.gameObject);
            }

            // The map is cleared after the buttons are destroyed, so a scene object announced
            // again after the next show gets a new button.
            _characterButtonMap.Clear();
        }

        /// <summary>
        ///     Sets character button anchored position.
        /// </summary>
        /// <param name="characterButton">Character selection button.</param>
        /// <param name="sceneObject">A character scene object.</param>
        private void SetButtonPosition(Component characterButton, ISceneObject sceneObject)
        {
            var buttonTransform = (RectTransform) characterButton.transform;
            var screenPos = sceneObject.GetScreenPosition(Vector3.zero);
            // If the point can't be mapped into the parent rectangle, the button keeps the
            // position it was instantiated with.
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(_characterButtonParent, screenPos, _uiCamera,
                out var buttonPos))
            {
                buttonTransform.anchoredPosition = buttonPos;
            }
        }

        private void HandleAddStatusBarMessage(AddStatusBarMessage message)
        {
            // A scene object that already has a button is ignored, so its button is neither
            // recreated nor moved.
            if (_characterButtonMap.TryGetValue(message.SceneObject, out var button))
            {
                return;
            }

            button = Instantiate(_prankCharacterButtonItemPrefab,
                _characterButtonParent, false);
            button.SetData(new PrankCharacterButtonData
                {CharacterId = message.SceneObject.Identifier, TutorialMarkerPrefix = message.TutorialMarkerPrefix});
            // The button is stored before positioning, keyed by the scene object itself rather
            // than by its identifier.
            _characterButtonMap.Add(message.SceneObject, button);
            SetButtonPosition(button, message.SceneObject);
        }
    }
}
