/*
 * Lays out the character collection as rows of fixed-width items for a scrolling list. On first
 * use, Initialize reads the default region from a Resources asset. It measures the container and
 * item RectTransforms to fix the number of items per row and the shared ItemsSpacing, then selects
 * that region. Each show, reorder message or AnimatorChangeDataDone call reapplies the facade's
 * filters and splits the sorted characters into row data for RowContainersBinding.
 */
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM.Bindings;
using Branevia.Messaging;

using System.Collections.Generic;

using UnityEngine;

namespace Branevia.Pepe.Business.UI.CharactersCollection
{
    public class CollectionViewModel : ViewModel
    {
        /// <summary>
        /// Static and written in SetupSpacing, so one value is shared by all instances.
        /// </summary>
        public static float ItemsSpacing { get; private set; }

        public PropertyBinding<List<CollectionRowContainerData>> RowContainersBinding;
        public PropertyBinding<List<ScrollRectResetBinding>> ScrollRectResetBinding;

        private CollectionFacade _collectionFacade;
        
        private string _defaultRegionId;

        private bool _isInitialized;
        
        [SerializeField] private RectTransform _containerTransform;
        [SerializeField] private RectTransform _itemTransform;

        private int _maxItemsPerRow;

        public override void OnShow()
        {
            EnsureInitializedAndUpdateItems();

            base.OnShow();
            MessageRouter.AddListener<CollectionReordered>(OnCollectionReorderedMessageReceived);
            ResetScrollRect();
        }

        public override void OnHide()
        {
            MessageRouter.RemoveListener<CollectionReordered>(OnCollectionReorderedMessageReceived);
            base.OnHide();
        }

        private void OnCollectionReorderedMessageReceived(CollectionReordered obj)
        {
            EnsureInitializedAndUpdateItems();
        }

        public void AnimatorChangeDataDone()
        {
            EnsureInitializedAndUpdateItems();
            ResetScrollRect();
        }

        /// <summary>
        /// Runs once per instance; the layout is measured from the RectTransforms at that moment
        /// and not recomputed if the container is later resized.
        /// </summary>
        private void Initialize()
        {
            if (_isInitialized)
            {
                return;
            }

            _isInitialized = true;

            _defaultRegionId = Resources.Load<DefaultRegionConfiguration>("data/DefaultRegionConfiguration").Collection;
            _collectionFacade = Frictionless.ServiceFactory.Instance.Resolve<CollectionFacade>();

            SetupMaxItemsPerRow();
            SetupSpacing();
            _collectionFacade.SelectRegion(_defaultRegionId);
        }
        
        private void EnsureInitializedAndUpdateItems()
        {
            Initialize();
            // Filters are reapplied before SortedCharactersCollection is read, so the rows match
            // the current filter state.
            _collectionFacade.ApplyFilters();
            UpdateItems();
        }

        private void UpdateItems()
        {
            SetupCharacterPieces();
            
            // Zeroing both offsets makes the container fill its anchor rectangle exactly.
            _containerTransform.offsetMin = Vector2.zero;
            _containerTransform.offsetMax = Vector2.zero;
        }

        /// <summary>
        /// Floors container width over item width, minimum one: widths 1000 and 300 give 3 per row.
        /// A non-positive item width leaves one per row.
        /// </summary>
        private void SetupMaxItemsPerRow()
        {
            _maxItemsPerRow = 1;
            if (_itemTransform.sizeDelta.x > 0)
            {
                _maxItemsPerRow = Mathf.FloorToInt(_containerTransform.rect.width / _itemTransform.sizeDelta.x);
                _maxItemsPerRow = Mathf.Max(_maxItemsPerRow, 1);
            }
        }

        /// <summary>
        /// Splits the leftover width evenly per item: 1000 − 3×300 = 100, giving about 33.3. If one
        /// item is wider than the container, the spacing comes out negative.
        /// </summary>
        private void SetupSpacing()
        {
            float totalWidth = _containerTransform.rect.width - _maxItemsPerRow*(_itemTransform.sizeDelta.x);
            ItemsSpacing = totalWidth/_maxItemsPerRow;
        }

        private void SetupCharacterPieces()
        {
            List<CharacterDataInfo> sortedCharacters = _collectionFacade.SortedCharactersCollection;
            // Chunks the sorted list into rows of _maxItemsPerRow, with the last row holding the
            // remainder: 7 characters at 3 per row give rows of 3, 3 and 1.
            var rowContainers = new List<CollectionRowContainerData>(sortedCharacters.Count/_maxItemsPerRow + 1);
            for (int i = 0; i < sortedCharacters.Count; i += _maxItemsPerRow)
            {
                int itemCount = Mathf.Min(_maxItemsPerRow, sortedCharacters.Count - i);
                rowContainers.Add(new CollectionRowContainerData(
                    sortedCharacters.GetRange(i, itemCount)
                    ));
            }

            RowContainersBinding.Value = rowContainers;
        }
        
        private void ResetScrollRect()
        {
            // Notifies listeners even though the binding's value has not changed.
            ScrollRectResetBinding.ForceBindingNotification();
        }
    }
}
