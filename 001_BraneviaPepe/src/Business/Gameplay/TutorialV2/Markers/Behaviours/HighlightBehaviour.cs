/*
 * Lifts a marked object above the tutorial overlay and undoes this on Release. World and home
 * screen slot markers are moved, along with their children, onto the "Tutorial Highlight" layer.
 * Other markers get a Canvas with overrideSorting and a raised sorting order, which is
 * HighlightBehaviourSetup's value or 99; a Canvas and a CanvasParent are added first when missing.
 * Release restores the saved layer or sorting values and removes only the components Start added.
 * The empty drag handlers make this object the EventSystem's drag target, so drags that begin here
 * are not handled higher in the hierarchy.
 */
using System.Collections;
using Branevia.Pepe.Common.Scripts;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;
using Branevia.Util;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2.Markers.Behaviours
{
    // ReSharper disable once InconsistentNaming
    public class HighlightBehaviour : BaseTutorialMarkerBehavior, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private Canvas _canvas;
        /// <summary>
        /// True only when Start created the Canvas, so Release destroys the Canvas only in that
        /// case.
        /// </summary>
        private bool _tempCanvas;
        private CanvasParent _tempCanvasParent;
        /// <summary>
        /// These are captured before CanvasInitialization changes them, and Release writes them
        /// back.
        /// </summary>
        private int _originalSortingOrder;
        private bool _originalOverrideSorting;

        private int _tutorialLayerIndex;
        private int _layer;
        private bool _isWorldMarker;

        public void OnBeginDrag(PointerEventData eventData)
        {
        }

        public void OnDrag(PointerEventData eventData)
        {
        }

        public void OnEndDrag(PointerEventData eventData)
        {
        }

        [UsedImplicitly]
        private void Start()
        {
            var iTutMarker = GetComponent<ITutorialMarker>();
            _isWorldMarker = iTutMarker is WorldTutorialMarker || iTutMarker is HomeScreenSlotTutorialMarker;
            
            if (_isWorldMarker)
            {
                // The object's own layer is saved before SetLayerRecursive changes it, and Release
                // reapplies it to the object and all of its children.
                _layer = gameObject.layer;
                _tutorialLayerIndex = LayerMask.NameToLayer("Tutorial Highlight");
            }
            else
            {
                _canvas = gameObject.GetComponent<Canvas>();
                if (_canvas == null)
                {
                    _canvas = gameObject.AddComponent<Canvas>();
                    _canvas.additionalShaderChannels = AdditionalCanvasShaderChannels.Tangent | AdditionalCanvasShaderChannels.Normal | AdditionalCanvasShaderChannels.TexCoord1;
                    _tempCanvas = true;
                }

                _originalSortingOrder = _canvas.sortingOrder;
                _originalOverrideSorting = _canvas.overrideSorting;

                var canvasParent = GetComponent<CanvasParent>();
                if (canvasParent == null)
                {
                    _tempCanvasParent = gameObject.AddComponent<CanvasParent>();
                }
            }
            
            if (_isWorldMarker)
            {
                gameObject.SetLayerRecursive(_tutorialLayerIndex);
            }
            else
            {
                var targetLayer = GetComponent<HighlightBehaviourSetup>();
                // 99 is the fallback when no HighlightBehaviourSetup is present. It matches that
                // component's default.
                var layerNumber = targetLayer != null ? targetLayer.TutorialSortingOrder : 99;
                StartCoroutine(CanvasInitialization(layerNumber));
            }
        }

        public override void Release()
        {
            if (_isWorldMarker)
            {
                gameObject.SetLayerRecursive(_layer);
            }
            else
            {
                // The Canvas is fetched again rather than reusing the field, and the saved order
                // and override flag are restored while it is disabled.
                _canvas = GetComponent<Canvas>();
                if (_canvas != null)
                {
                    _canvas.enabled = false;
                    _canvas.sortingOrder = _originalSortingOrder;
                    _canvas.overrideSorting = _originalOverrideSorting;
                    _canvas.enabled = true;
                }

                var originCanvasParent = GetComponent<CanvasParent>();
                if (originCanvasParent != null)
                {
                    // Runs on whichever CanvasParent is present, including one Start added, before
                    // that one is destroyed below.
                    GetComponent<CanvasParent>().UpdateAllSortingOrders();
                }

                if (_tempCanvasParent != null)
                {
                    Destroy(_tempCanvasParent);
                }

                if (_tempCanvas)
                {
                    Destroy(_canvas);
                }
            }

            base.Release();
        }

        /// <summary>
        /// Sets overrideSorting each frame until it reads back true, then applies the sorting
        /// order. This way the order is written only once the override is in effect.
        /// </summary>
        private IEnumerator CanvasInitialization(int targetLayer)
        {
            while (!_canvas.overrideSorting)
            {
                _canvas.overrideSorting = true;
                yield return null;
            }
            _canvas.sortingOrder = targetLayer;
        }
    }
}
