using System.Collections.Generic;
using Branevia.Pepe.Business.UI.NewPrank.TextFeedback;
using Branevia.Pepe.Common.MVVM;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.NewPrank
{
    /// <summary>
    ///     Handles the feedback of a character.
    /// </summary>
    public class CharacterTextFeedbackViewModel : ViewModel
    {
        /// <summary>
        ///     The parent for the upper feedbacks.
        /// </summary>
        [SerializeField, UsedImplicitly]
        private RectTransform _upperFeedbackRect;
        /// <summary>
        ///     The parent for the lower feedbacks.
        /// </summary>
        [SerializeField, UsedImplicitly]
        private RectTransform _lowerFeedbackRect;
        /// <summary>
        ///     Keeps a list of currently active feedback items.
        /// </summary>
        private readonly List<PrankTextFeedback> _activeFeedbacks;

        /// <summary>
        ///     Creates the view model instance.
        /// </summary>
        protected CharacterTextFeedbackViewModel() =>
            _activeFeedbacks = new List<PrankTextFeedback>();

        /// <summary>
        ///     Adds the feedback object near the upper body of the character.
        /// </summary>
        /// <param name="feedbackPrefab">The prefab object for the visual feedback.</param>
        /// <param name="label">The text to display.</param>
        public void AddUpperFeedback(PrankTextFeedback feedbackPrefab, string label) =>
            AddFeedback(feedbackPrefab, _upperFeedbackRect, label);

        /// <summary>
        ///     Adds the feedback object near the bottom body of the character.
        /// </summary>
        /// <param name="feedbackPrefab">The prefab object for the visual feedback.</param>
        /// <param name="label">The text to display.</param>
        public void AddLowerFeedback(PrankTextFeedback feedbackPrefab, string label) =>
            AddFeedback(feedbackPrefab, _lowerFeedbackRect, label);

        /// <summary>
        ///     Hides all the currently active feedback items.
        /// </summary>
        public void HideAllFeedbacks()
        {
            for (var i = _activeFeedbacks.Count - 1; i >= 0; i--)
                DestroyFeedback(_activeFeedbacks[i]);

            _activeFeedbacks.Clear();
        }

        /// <summary>
        ///     Moves the upper feedback elements to the specified position.
        /// </summary>
        /// <param name="anchorPosition">The new position.</param>
        public void SetUpperFeedbackPosition(Vector2 anchorPosition) =>
            _upperFeedbackRect.anchoredPosition = anchorPosition;

        /// <summary>
        ///     Moves the lower feedback elements to the specified position.
        /// </summary>
        /// <param name="anchorPosition">The new position.</param>
        public void SetLowerFeedbackPosition(Vector2 anchorPosition) =>
            _lowerFeedbackRect.anchoredPosition = anchorPosition;

        /// <summary>
        ///     Adds the feedback object to the parent specified.
        /// </summary>
        /// <param name="prefab">The prefab to instantiate.</param>
        /// <param name="parent">The parent for the new instance.</param>
        /// <param name="label">The text to display.</param>
        private void AddFeedback(Object prefab, Transform parent, string label)
        {
            // The prefab is instantiated under the given parent with worldPositionStays false, so
            // it takes the parent's local layout. The cast holds because both public callers pass
            // a PrankTextFeedback.
            var feedback = (PrankTextFeedback) Instantiate(prefab, parent, false);
            // Activated explicitly so that the copy shows even when the prefab asset is kept
            // inactive.
            feedback.gameObject.SetActive(true);
            feedback.SetFeedback(label);

            // The feedback removes itself once it finishes showing. DestroyFeedback unsubscribes
            // first, so a destroyed item is never called back.
            feedback.OnShowFinished += DestroyFeedback;
            _activeFeedbacks.Add(feedback);
        }

        /// <summary>
        ///     Destroys a feedback object.
        /// </summary>
        /// <param name="feedback">The feedback object to destroy.</param>
        private void DestroyFeedback(PrankTextFeedback feedback)
        {
            // Unsubscribe before destroying so the handler does not keep this view model
            // referenced from the feedback's event.
            feedback.OnShowFinished -= DestroyFeedback;
            // Removing an item that is not in the list does nothing, so a second call for the same
            // feedback leaves the list unchanged.
            _activeFeedbacks.Remove(feedback);
            Destroy(feedback.gameObject);
        }
    }
}
