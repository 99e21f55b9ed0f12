/*
 * Shows a list of event-point items in the top bar whenever RewardDropFeedback raises
 * ShowFeedback. Each item gets a staggered show delay, a shared hide delay and a collect callback;
 * the first collected point per show sets PlayAnimation. CheckUIState runs on each UIManager state
 * change and moves the list between the default and alt transforms for the configured states. In
 * those states, the alt icon slides in along _curveIn before the list is bound. It slides out
 * along _curveOut after the first point is collected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util;
using Branevia.UI.Base;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.TopBar
{
	public class EventPointsFeedbackViewModel : ViewModel
	{
		[SerializeField]
		private float _perItemDelay = 0.2f;

		[SerializeField]
		private float _hideItemsDelay = 1f;

		[SerializeField]
		private AnimationCurve _curveIn;

		[SerializeField]
		private AnimationCurve _curveOut;

		[SerializeField]
		private string[] _showLeftIconStates;

		[SerializeField]
		private RectTransform _altFeedbackTransform;

		[SerializeField]
		private RectTransform _defaultFeedbackTransform;

		public PropertyBinding<List<EventPoint>> EventPoints;

		public PropertyBinding<bool> PlayAnimation;

		public PropertyBinding<Vector3> AltIconPosition;

		public PropertyBinding<Vector3> FeedbackListPosition;

		private bool _playedFeedback;

		private bool _showAltButton;

		private bool _showingButton;

		private Vector3 _pointListPosition;

		private HashSet<string> _leftIconStateMap;

		private void Start()
		{
			RewardDropFeedback.Instance.ShowFeedback += ShowFeedback;
			UIManager.Instance.OnBeforeViewStateChange += CheckUIState;
			AltIconPosition.Value = new Vector3(0f, 110f, 0f);
			// The list uses the default position until a state change says otherwise.
			_pointListPosition = _defaultFeedbackTransform.position;
			_leftIconStateMap = new HashSet<string>();
			// The set drops duplicate state names.
			for (int i = 0; i < _showLeftIconStates.Length; i++)
			{
				_leftIconStateMap.Add(_showLeftIconStates[i]);
			}
		}

		private void CheckUIState(string oldUIState, string newUIState, int layer, object context)
		{
			// Entering a listed state switches to the alt position, and leaving one for an
			// unlisted state restores the default. Moves between two unlisted states change
			// nothing.
			if (_leftIconStateMap.Contains(newUIState))
			{
				if (_altFeedbackTransform == null)
				{
					// A missing transform logs the error and keeps the previous position and mode.
					Debug.LogError(DebugLogHelper.FormatWithMethodCalls("Missing _altFeedbackTransform on prefab", null, 0));
					return;
				}
				_showAltButton = true;
				_pointListPosition = _altFeedbackTransform.position;
			}
			else if (_leftIconStateMap.Contains(oldUIState))
			{
				if (_defaultFeedbackTransform == null)
				{
					Debug.LogError(DebugLogHelper.FormatWithMethodCalls("Missing _defaultFeedbackTransform on prefab", null, 0));
					return;
				}
				_showAltButton = false;
				_pointListPosition = _defaultFeedbackTransform.position;
			}
		}

		private void ShowFeedback(List<EventPoint> eventPoints, float showRewardDelay)
		{
			_playedFeedback = false;
			PlayAnimation.Value = false;
			// The position is taken when the list is shown, so later state changes do not move a
			// list already on screen.
			FeedbackListPosition.Value = _pointListPosition;
			for (int i = 0; i < eventPoints.Count; i++)
			{
				// With 3 points, 0.2 per item, a 0.5 reward delay and a 1 second hide delay, show
				// delays are 0.5, 0.7 and 0.9. All items hide at 2 × 0.2 + 0.5 + 1 = 1.9.
				float itemDelay = i * _perItemDelay;
				eventPoints[i].CollectPointFeedback = CollectPointFeedback;
				eventPoints[i].ShowDelay = itemDelay + showRewardDelay;
				eventPoints[i].HideDelay = (eventPoints.Count - 1) * _perItemDelay + showRewardDelay + _hideItemsDelay;
			}
			if (!_showAltButton)
			{
				SetEventPoints(eventPoints);
				return;
			}
			// In alt mode the list is bound only after the icon slide finishes.
			StartCoroutine(AnimateAltIconPosition(eventPoints));
		}

		private void SetEventPoints(List<EventPoint> eventPoints)
		{
			EventPoints.Value = eventPoints;
		}

		private void CollectPointFeedback()
		{
			// Only the first collection after each ShowFeedback plays the animation, because
			// ShowFeedback resets the flag.
			if (!_playedFeedback)
			{
				PlayAnimation.Value = true;
				_playedFeedback = true;
				// The icon slides out only if it is currently shown.
				if (_showingButton)
				{
					StartCoroutine(AnimateAltIconPosition(null));
				}
			}
		}

		private IEnumerator AnimateAltIconPosition(List<EventPoint> eventPoints)
		{
			float timer = 0f;
			// The slide lasts until the last key of whichever curve is used: out when shown, in
			// when hidden.
			float endTimer = _showingButton ? _curveOut.keys[_curveOut.length - 1].time : _curveIn.keys[_curveIn.length - 1].time;
			Vector3 buttonPos = Vector3.zero;
			AltIconPosition.Value = buttonPos;
			while (timer < endTimer)
			{
				timer += Time.deltaTime;
				// Only y follows the curve; x and z stay zero.
				buttonPos.y = (_showingButton ? _curveOut.Evaluate(timer) : _curveIn.Evaluate(timer));
				AltIconPosition.Value = buttonPos;
				yield return null;
			}
			// The shown state flips only after the slide completes.
			_showingButton = !_showingButton;
			if (eventPoints != null)
			{
				SetEventPoints(eventPoints);
			}
		}

		private void OnEnable()
		{
			// The first subscription happens in Start; later enables subscribe again here.
			if (_leftIconStateMap != null)
			{
				// The map is set only in Start, so this is skipped on the enable that comes before
				// Start, which keeps the handlers from being added twice.
				RewardDropFeedback.Instance.ShowFeedback += ShowFeedback;
				UIManager.Instance.OnBeforeViewStateChange += CheckUIState;
			}
		}

		private void OnDisable()
		{
			// Unsubscribing here; OnEnable subscribes again when the object is re-enabled.
			RewardDropFeedback.Instance.ShowFeedback -= ShowFeedback;
			UIManager.Instance.OnBeforeViewStateChange -= CheckUIState;
		}
	}
}
