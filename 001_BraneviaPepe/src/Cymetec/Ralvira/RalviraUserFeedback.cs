/*
 * Subscribes to the test runner's static success and failure events in Start and unsubscribes in
 * OnDestroy, sending both to ShowFeedback, which sets text and colour and shows the overlay.
 * Visibility is stored in the CanvasGroup's alpha. A coroutine can pulse a GameObject's graphics
 * toward red until a deadline that hiding the overlay sets ten seconds ahead, then puts their
 * colours back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Cymetec.Ralvira
{
    /// <summary>
    /// Shows pass/fail messages from RalviraTestRunner in a CanvasGroup overlay and can pulse
    /// failed UI red.
    /// </summary>
    public class RalviraUserFeedback : MonoBehaviour
    {
        [SerializeField] private Text _feedbackMessageText;
        [SerializeField] private Color _errorColor;
        [SerializeField] private Color _defaultColor;
        /// <summary>
        /// Fetched in Start from this GameObject, so ShowFeedback and Dismiss rely on Start having
        /// run and on a CanvasGroup being present.
        /// </summary>
        private CanvasGroup _canvasGroup;
        /// <summary>
        /// Highlight deadline in Time.time seconds; a negative value means no deadline. It starts
        /// at 0, already past, so no pulse runs until the overlay is hidden.
        /// </summary>
        private float _endHighlightTime;
        /// <summary>
        /// Stored so OnDestroy can remove the very same delegate instances it added.
        /// </summary>
        private Action<RalviraTest, RalviraCommand, int> _onTestFailure;
        private Action<RalviraTest> _onTestSuccess;

        private void Start()
        {
            _canvasGroup = GetComponent<CanvasGroup>();
            IsVisible = false;

            // The chained assignment stores the lambda and subscribes it in one statement.
            RalviraTestRunner.OnTestFailure += _onTestFailure = (test, failedCommand, failedCommandIndex) =>
            {
                // show failure message
                ShowFeedback($"Ralvira test \"{test.name}\" failed at step #{failedCommandIndex + 1} <i>{failedCommand.CommandName} {failedCommand.TargetDisplayName}</i>", true);
            };

            RalviraTestRunner.OnTestSuccess += _onTestSuccess = test =>
            {
                ShowFeedback($"Ralvira test \"{test.name}\" completed successfully.", false);
            };
        }

        private void OnDestroy()
        {
            // The runner's events are static, so the handlers are removed here or they outlive this
            // object.
            RalviraTestRunner.OnTestFailure -= _onTestFailure;
            RalviraTestRunner.OnTestSuccess -= _onTestSuccess;
        }

        public void ShowFeedback(string msg, bool isError)
        {
            _feedbackMessageText.text = msg;
            _feedbackMessageText.color = isError ? _errorColor : _defaultColor;
            IsVisible = true;
        }

        public void Dismiss()
        {
            IsVisible = false;
        }
        
        private bool IsVisible
        {
            // Alpha above 0.5 counts as visible.
            get { return _canvasGroup.alpha > 0.5f; }
            set
            {
                // Skips writes that change nothing; hiding an already hidden overlay does not push
                // the deadline out again, and Start's hide sets it only if the overlay began
                // visible.
                if (value != IsVisible)
                {
                    if (value)
                    {
                        _canvasGroup.alpha = 1;
                        // Raycast blocking and interactivity follow visibility so the hidden
                        // overlay does not catch clicks.
                        _canvasGroup.blocksRaycasts = _canvasGroup.interactable = true;
                    }
                    else
                    {
                        _canvasGroup.alpha = 0;
                        _canvasGroup.blocksRaycasts = _canvasGroup.interactable = false;
                        // Hiding gives the highlight pulse ten more seconds from now.
                        _endHighlightTime = Time.time + 10;
                    }
                }
            }
        }

        /// <summary>
        /// Collects every Graphic under go and saves its colour, then ramps toward red and back,
        /// each direction taking about one second because t moves by deltaTime per frame, while go
        /// exists and the deadline holds; afterwards it restores the saved colours.
        /// </summary>
        private IEnumerator HighlightTestFailureObject(GameObject go)
        {
            if (go != null)
            {
                var graphics = go.GetComponentsInChildren<Graphic>();
                var origColors = new Dictionary<Graphic, Color>();
                foreach (var graphic in graphics)
                {
                    origColors[graphic] = graphic.color;
                }

                // Example: hiding at Time.time 20 sets the deadline to 30, so pulsing stops once
                // time passes 30.
                while (go != null && graphics.Length > 0 && (_endHighlightTime < 0 || _endHighlightTime > Time.time))
                {
                    for (float t = 0; t <= 1 && (_endHighlightTime < 0 || _endHighlightTime > Time.time) && go != null; t += Time.deltaTime)
                    {
                        SetHighlightColors(origColors, t);
                        yield return null;
                    }

                    for (float t = 1; t >= 0 && (_endHighlightTime < 0 || _endHighlightTime > Time.time) && go != null; t -= Time.deltaTime)
                    {
                        SetHighlightColors(origColors, t);
                        yield return null;
                    }
                }

                foreach (var graphic in graphics)
                {
                    graphic.color = origColors[graphic];
                }
            }
        }

        private void SetHighlightColors(Dictionary<Graphic, Color> origColors, float t)
        {
            foreach (KeyValuePair<Graphic, Color> kvp in origColors)
            {
                // Alpha is kept; only the RGB channels move.
                Color c = kvp.Key.color;
                // t = 0 gives the saved colour and t = 1 pure red (1, 0, 0).
                c.r = Mathf.Lerp(kvp.Value.r, 1, t);
                c.g = Mathf.Lerp(kvp.Value.g, 0, t);
                c.b = Mathf.Lerp(kvp.Value.b, 0, t);
                kvp.Key.color = c;
            }
        }
    }
}
