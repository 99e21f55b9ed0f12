/*
 * When enabled, scrolls a horizontal reward list so that the first highlighted reward card is in
 * view. It waits for two end-of-frame steps, then compares the card's local x with half the
 * ScrollRect width.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Business.UI.Leaderboards
{
    [RequireComponent(typeof(ScrollRect))]
    public class LeaderboardRewardCentralizerComponent : MonoBehaviour
    {
        private ScrollRect _scrollRect;

        private void Awake()
        {
            _scrollRect = GetComponent<ScrollRect>();
        }

        private void OnEnable()
        {
            StartCoroutine(CenterPlayerRankingCard());
        }

        private IEnumerator CenterPlayerRankingCard()
        {
            //We need to wait until the ScrollRect is ready to be placed
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            var viewModels = _scrollRect.GetComponentsInChildren<LeaderboardRewardsItemViewModel>();
            var halfScreenSize = _scrollRect.GetComponent<RectTransform>().rect.width / 2;
            foreach (var viewModel in viewModels)
            {
                if (!viewModel.IsHighlightedBinding.Value)
                {
                    continue;
                }

                // Example: a ScrollRect 800 wide gives a half of 400. A card at x 650 moves the
                // content to the negative of the card's local position, while a card at x 300
                // leaves the list scrolled to its left end.
                if (viewModel.transform.localPosition.x > halfScreenSize)
                {
                    _scrollRect.content.localPosition = -viewModel.transform.localPosition;
                }
                else
                {
                    _scrollRect.horizontalNormalizedPosition = 0f;
                }

                break;
            }
        }
    }
}
