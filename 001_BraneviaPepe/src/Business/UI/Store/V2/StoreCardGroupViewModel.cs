/*
 * Holds the store cards for a card group and tells bound views when they change. SetStoreCards
 * refills the same list. With triggerChangeData, it pulses the animator binding and leaves the
 * notification to AnimatorChangeDataDone, which uses the saved reset flag; otherwise it notifies
 * at once.
 */
using System.Collections.Generic;
using Branevia.Pepe.Common.MVVM;

namespace Branevia.Pepe.Business.UI.Store.V2
{
    public class StoreCardGroupViewModel : ViewModel
    {
        public PropertyBinding<bool> AnimatorTriggerChangeData;
        public PropertyBinding<object> ResetScrollRect;
        public PropertyBinding<List<StoreProductViewData>> StoreCards;
        /// <summary>
        /// Reset flag saved by SetStoreCards for the deferred AnimatorChangeDataDone call.
        /// </summary>
        private bool _resetScrollRect;

        private StoreCardGroupViewModel()
        {
            StoreCards.Value = new List<StoreProductViewData>();
        }

        public void SetStoreCards(IList<StoreProductViewData> storeCards, bool triggerChangeData, bool resetScrollRect)
        {
            // The list is changed in place, so the binding value stays the same object, and only
            // ForceBindingNotification tells views about the new cards.
            StoreCards.Value.Clear();
            StoreCards.Value.AddRange(storeCards);

            if (triggerChangeData)
            {
                _resetScrollRect = resetScrollRect;
                // Set to true and then straight back to false, so the binding sees a one-shot
                // trigger each time the store changes.
                AnimatorTriggerChangeData.Value = true;
                AnimatorTriggerChangeData.Value = false;
            }
            else
            {
                UpdateStoreCards(resetScrollRect);
            }
        }

        public void AnimatorChangeDataDone()
        {
            UpdateStoreCards(_resetScrollRect);
        }

        private void UpdateStoreCards(bool resetScrollRect)
        {
            // The scroll reset is announced before the new cards.
            if (resetScrollRect)
                ResetScrollRect.ForceBindingNotification();
            
            StoreCards.ForceBindingNotification();
        }
    }
}
