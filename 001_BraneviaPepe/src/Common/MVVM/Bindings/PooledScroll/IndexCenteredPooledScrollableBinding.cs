/*
 * Adds a pooled vertical list that opens centered on a given item. ListAndIndexData carries the
 * items together with the target index. The binding swaps the base strategy factory for the
 * index-centered vertical strategy and passes it the setup time.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Common.MVVM.Bindings.PooledScroll.Strategies;
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM.Bindings.PooledScroll
{
    /// <summary>
    /// Value type expected by the index-centered strategy; other values are ignored there.
    /// </summary>
    public class ListAndIndexData<T>
    {
        public List<T> Items { get; private set; }
        public int Index { get; private set; }

        public ListAndIndexData(List<T> items, int index)
        {
            Items = items;
            Index = index;
        }
    }

    public abstract class IndexCenteredPooledScrollableBinding<TItemViewModel, TItem> : PooledScrollableBinding<TItemViewModel, TItem>
        where TItemViewModel : ViewModel
    {
        /// <summary>
        /// Seconds after each SetValue during which scroll events are ignored by the strategy.
        /// </summary>
        [SerializeField] private float _setupTime = 1.5f;

        protected IndexCenteredPooledScrollableBinding() : base()
        {
        }

        protected override BasePooledScrollableBindingStrategy<TItemViewModel, TItem> InstantiateStrategy()
        {
            switch (ScrollOrientation)
            {
                case EPooledScrollingOrientation.Vertical:
                    return new IndexCenteredPooledScrollableBindingVerticalStrategy<TItemViewModel, TItem>(_setupTime);
            }
            // Since the strategy is created in Awake, any orientation other than Vertical makes
            // Awake throw.
            throw new NotSupportedException("Only vertical scrolling is supported");
        }
    }
}
