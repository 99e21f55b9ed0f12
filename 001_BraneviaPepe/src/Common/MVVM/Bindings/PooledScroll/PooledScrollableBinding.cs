/*
 * Base for bindings that show a long list with a fixed pool of item view models inside a
 * PepeScrollRect. Awake picks a strategy for the configured orientation through the virtual
 * InstantiateStrategy and initializes it, which creates the pool. OnEnable and SetValue are then
 * forwarded to that strategy, which does all the layout and recycling work.
 */
using Branevia.Pepe.Common.MVVM.Attributes;
using Branevia.Pepe.Common.MVVM.Bindings.PooledScroll.Strategies;
using Branevia.Pepe.Common.MVVM.Bindings.Util;
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM.Bindings.PooledScroll
{
    [RequireComponent(typeof(PepeScrollRect))]
    public abstract class PooledScrollableBinding<TItemViewModel, TItem> : Binding
        where TItemViewModel : ViewModel
    {
        public EPooledScrollingOrientation ScrollOrientation;
        public EPooledScrollingStartPosition ScrollStartingPosition;
        public TItemViewModel ViewModelPrefab;
        /// <summary>
        /// Number of view models instantiated into the pool by the strategy's Init.
        /// </summary>
        public int MaximumItemsActive = 10;

        private BasePooledScrollableBindingStrategy<TItemViewModel, TItem> _strategy;

        protected PooledScrollableBinding()
        {
        }

        protected override void Awake()
        {
            base.Awake();

            var scrollRect = GetComponent<PepeScrollRect>();
            _strategy = InstantiateStrategy();
            _strategy.Init(scrollRect, this);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            _strategy.OnEnable();
        }

        protected override void SetValue(object obj)
        {
            base.SetValue(obj);
            // The strategy exists only after Awake, so values set before then are passed to the
            // base binding alone.
            if (_strategy != null)
            {
                _strategy.SetValue(obj);
            }
        }

        protected virtual BasePooledScrollableBindingStrategy<TItemViewModel, TItem> InstantiateStrategy()
        {
            // Vertical gets the vertical strategy, and every other orientation falls back to the
            // horizontal one.
            switch (ScrollOrientation)
            {
                case EPooledScrollingOrientation.Vertical:
                    return new PooledScrollableBindingVerticalStrategy<TItemViewModel, TItem>();
                default:
                    return new PooledScrollableBindingHorizontalStrategy<TItemViewModel, TItem>();
            }
        }
    }
}
