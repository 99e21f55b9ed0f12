/*
 * Advances the tutorial when the marked object is clicked. Start picks the click source from the
 * components it finds: ClickBinding or IHomeScreenInteractable click events, city EventTapping
 * messages for world markers, or EventSystem pointer clicks for every other kind except home
 * screen slot markers. For those UI markers, Start adds a Canvas and GraphicRaycaster when they
 * are missing so pointer clicks reach the object. Release unhooks the handlers and the message
 * listener and removes only the components Start added.
 */
using Branevia.Pepe.Business.Gameplay.CityBuilding;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Events;
using Branevia.Pepe.Business.Gameplay.HomeScreen;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util;
using Branevia.Messaging;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2.Markers.Behaviours
{
    // ReSharper disable once InconsistentNaming
    public class AdvanceTutorialBehavior : BaseTutorialMarkerBehavior, IPointerClickHandler
    {
        private Selectable _selectable;
        private CityFacade _cityFacade;
        /// <summary>
        /// Set only when Start added a raycaster, so Release destroys what it added and leaves
        /// existing components alone.
        /// </summary>
        private GraphicRaycaster _tempGraphicRaycaster;
        /// <summary>
        /// Non-null only when Start created the Canvas itself; a Canvas that was already present is
        /// never destroyed here.
        /// </summary>
        private Canvas _tempCanvas;
        private bool _isWorldEntity;
        /// <summary>
        /// True when a ClickBinding or IHomeScreenInteractable supplies clicks. OnPointerClick then
        /// ignores EventSystem clicks, so one click cannot advance the tutorial twice. The flag
        /// stays true even after the first click unsubscribes.
        /// </summary>
        private bool _waitingClickEvent;
        private ClickBinding _clickBinding;
        private IHomeScreenInteractable _homeScreenInteractable;

        [UsedImplicitly]
        protected void Start()
        {
            _clickBinding = GetComponent<ClickBinding>();
            _waitingClickEvent = _clickBinding != null;
            if (_waitingClickEvent)
            {
                _clickBinding.OnClick += OnClickEvent;
            }

            _homeScreenInteractable = GetComponent<IHomeScreenInteractable>();
            if (_homeScreenInteractable != null)
            {
                _waitingClickEvent = true;
                _homeScreenInteractable.OnClick += OnClickEvent;
            }

            var iTutMarker = GetComponent<ITutorialMarker>();
            // World markers react to city tap messages instead of UI raycasts, so they get no
            // Canvas or raycaster.
            if (iTutMarker is WorldTutorialMarker)
            {
                _isWorldEntity = true;
                MessageRouter.AddListener<EventTapping>(OnTapCityEntity);
            }
            else if (!(iTutMarker is HomeScreenSlotTutorialMarker))
            {
                // Markers that are neither world nor home screen slot markers are treated as UI
                // and need a GraphicRaycaster so OnPointerClick is called.
                var raycaster = gameObject.GetComponent<GraphicRaycaster>();
                if (raycaster == null)
                {
                    var canvas = gameObject.GetComponent<Canvas>();
                    if (canvas == null)
                    {
                        // A Canvas is added only when neither a raycaster nor a Canvas exists, and
                        // it is recorded for removal in Release.
                        _tempCanvas = gameObject.AddComponent<Canvas>();
                        _tempCanvas.additionalShaderChannels = AdditionalCanvasShaderChannels.TexCoord1;
                    }

                    raycaster = gameObject.AddComponent<GraphicRaycaster>();
                    raycaster.ignoreReversedGraphics = true;

                    _tempGraphicRaycaster = raycaster;
                }
            }

            _selectable = GetComponent<Selectable>();
        }

        public override void Release()
        {
            UnSubscribeClickEvents();

            // Mirrors Start: world markers only subscribed to EventTapping, and the others may
            // have added a raycaster and a canvas.
            if (_isWorldEntity)
            {
                MessageRouter.RemoveListener<EventTapping>(OnTapCityEntity);
            }
            else
            {
                if (_tempGraphicRaycaster != null)
                {
                    Destroy(_tempGraphicRaycaster);
                }

                if (_tempCanvas != null)
                {
                    Destroy(_tempCanvas);
                }
            }
            
            base.Release();
        }

        /// <summary>
        /// Every city tap arrives here. The tutorial advances only when the city's currently
        /// selected item maps to this GameObject. CityFacade is resolved lazily on the first tap.
        /// </summary>
        private void OnTapCityEntity(EventTapping obj)
        {
            if (_cityFacade == null)
            {
                _cityFacade = ServiceFactory.Instance.Resolve<CityFacade>();
            }

            var item = _cityFacade.GetSelectedItem();
            if (item != null && _cityFacade.GetEntity(item.GameItem.Id) == gameObject)
            {
                Advance();
            }
        }

        /// <summary>
        /// Runs on the first click and again from Release. It returns at once when Start found no
        /// click source.
        /// </summary>
        private void UnSubscribeClickEvents()
        {
            if (!_waitingClickEvent)
            {
                return;
            }

            if (_clickBinding != null)
            {
                _clickBinding.OnClick -= OnClickEvent;
            }

            if (_homeScreenInteractable != null)
            {
                _homeScreenInteractable.OnClick -= OnClickEvent;
            }
        }

        private void OnClickEvent()
        {
            // Unsubscribing first means a ClickBinding or home screen click advances the tutorial
            // at most once.
            UnSubscribeClickEvents();

            Advance();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (_waitingClickEvent)
            {
                return;
            }

            // Clicks with no Selectable advance the tutorial, and so do clicks on an interactable
            // one. A non-interactable control does nothing.
            if (_selectable == null || _selectable.IsInteractable())
            {
                Advance();
            }
        }

        /// <summary>
        /// Virtual so subclasses can change what a click does. When no TutorialManagerV2 instance
        /// exists, nothing happens.
        /// </summary>
        protected virtual void Advance()
        {
            if (TutorialManagerV2.Instance != null)
            {
                TutorialManagerV2.Instance.AdvanceTutorial();
            }
        }
    }
}
