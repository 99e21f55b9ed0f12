/*
 * Centers a scroll list on the first child item that a subclass picks through Evaluate. Awake
 * records where the content starts. Each OnEnable snaps the content back there, waits
 * _listBindingDelayInSeconds so the list can be bound, and then jumps to the chosen item. While
 * enabled, the component also listens for BundleAssetSetMessage and forces a canvas rebuild when
 * it arrives. The jump clamps the ScrollRect for one frame so that leftover inertia cannot drag
 * the content away.
 */
using System.Collections;
using Branevia.Messaging;
using Branevia.Pepe.Common.MVVM;
using Branevia.Util;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Business.UI.EventLeaderboard
{
    public abstract class GenericScrollRectItemCentralizerComponent<TItem> : MonoBehaviour
        where TItem : Component
    {
        /// <summary>
        /// Scaled-time wait in seconds before centering. At 0.3 the jump comes about 0.3 s after
        /// enable, and later if Time.timeScale is below 1.
        /// </summary>
        [SerializeField] private float _listBindingDelayInSeconds = 0.3f;
        private Vector3 _initialPosition;

        public ScrollRect ScrollItems = null;

        private void Awake()
        {
            if (ScrollItems == null)
                return;

            ScrollItems.velocity = Vector2.zero;
            // Captured once, so every later enable returns to the position seen on the first
            // Awake.
            _initialPosition = ScrollItems.content.localPosition;
        }

        private void OnEnable()
        {
            MessageRouter.AddListener<BundleAssetSetMessage>(OnBundleAssetSet);
            StartCoroutine(CenterRewardRankingCard());
        }

        private void OnDisable()
        {
            MessageRouter.RemoveListener<BundleAssetSetMessage>(OnBundleAssetSet);
        }

        private IEnumerator CenterRewardRankingCard()
        {
            MoveToInitialPosition();
            yield return new WaitForSeconds(_listBindingDelayInSeconds);
            MoveToHighlightPosition();
        }

        public void MoveToInitialPosition()
        {
            if (ScrollItems == null)
                return;

            ScrollItems.velocity = Vector2.zero;
            ScrollItems.content.localPosition = _initialPosition;
        }

        public void MoveToHighlightPosition()
        {
            if (ScrollItems == null)
                return;

            // Only children on active GameObjects are searched, in hierarchy order, and the first
            // match wins. With no match the content stays where MoveToInitialPosition left it.
            TItem[] items = GetComponentsInChildren<TItem>();
            for (int i = 0; i < items.Length; i++)
            {
                if (Evaluate(items[i]))
                {
                    RestrictScrollMovement();
                    ScrollItems.velocity = Vector2.zero;
                    // Negating the item's offset puts its pivot at the content origin: an item at
                    // (0, -450) moves the content to (0, 450).
                    ScrollItems.content.localPosition = -items[i].transform.localPosition;
                    EventProxy.InvokeNextFrame(RestoreScrollMovement);
                    break;
                }
            }
        }

        private void OnBundleAssetSet(BundleAssetSetMessage obj)
        {
            // Rebuilds layouts at once, so newly set bundle assets are reflected without waiting
            // for the end of the frame.
            Canvas.ForceUpdateCanvases();
        }

        protected abstract bool Evaluate(TItem item);

        /// <summary>
        /// The mobile scroll inertial movement overrides our content movement a few frames later,
        /// this forbids the scroll from moving so the content can be moved without interferences,
        /// this is restored in the next frame.
        /// </summary>
        private void RestoreScrollMovement()
        {
            ScrollItems.movementType = ScrollRect.MovementType.Elastic;
        }

        private void RestrictScrollMovement()
        {
            ScrollItems.movementType = ScrollRect.MovementType.Clamped;
        }
    }
}
