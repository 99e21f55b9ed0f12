/*
 * Turns raw touches into city gestures, raised as messages through MessageRouter: begin touch,
 * tap, hold-then-move, start/continue/end drag, and two-finger zoom and rotate. Each frame Update
 * polls up to two touches with InputHelper and, after any post-state-change delay, InputUpdate
 * sends them either to the two-finger handler or to HandleClickDown, HandleClickUp and
 * HandleMoveOrDrag, in that order. Those share one flag set in _currentInputState (Touching,
 * Holding, Moving, Dragging), plus an elapsed hold time and a last screen position. UI state
 * changes and tutorial completion decide whether input is read and how many fingers count. Event
 * objects are created once in Start and reused, with their fields overwritten before each raise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Events;
using Branevia.Pepe.Business.Gameplay.HomeScreen.Transition;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.Pepe.Common.MVVM.Bindings.Util;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Common.Util.UI;
using Branevia.UI.Base;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.CityBuilding
{
    public class CityInput : MonoBehaviour
    {
        /// <summary>
        /// In these states only one finger is read, and input is allowed even when not at the city
        /// builder alone.
        /// </summary>
        private readonly List<string> _validStatesForInput = new List<string>
        {
            "PLACEMENT_CONFIRMATION",
            "BUILDING_PLACEMENT",
        };

        private EventBeginTouch _eventBegintouch;
        private EventTapping _eventTap;
        private EventDragging _eventDrag;
        private EventStartDragging _eventStartDrag;
        private EventEndDragging _eventEndDrag;
        private EventRotateAndZoom _eventZoom;
        private EventMove _eventMove;

        private TutorialFacade _tutorialFacade;

        #region Variables

        /// <summary>
        /// Travel in pixels before a hold becomes a move, 3% of screen height (32.4 px on a 1080 px
        /// screen); as a static initializer it reads Screen.height once, at type initialization.
        /// </summary>
        private static readonly float _constMaxHoldingDistance = 0.03f * Screen.height;

        private const float _constDelayAfterStateChange = 0.3f;
        /// <summary>
        /// A release before 0.3 s of holding can be a tap; holding past 0.3 s starts a drag.
        /// </summary>
        private const float _constTimeForTap = 0.3f;
        private const float _constTimeForDrag = 0.3f;

        private float _dpi;

        /// <summary>
        /// 1 in single-finger states, otherwise 2; caps how many touches InputHelper fills.
        /// </summary>
        private int _maximumAllowedTouches;
        private int _currentTouchCount;

        /// <summary>
        /// Countdown in seconds; while positive, Update skips InputUpdate.
        /// </summary>
        private float _ignoreInputTime;
        private bool _canReadInput;
        private bool _isAtCityBuilderOnly;
        private bool _forceOnlyOneFingerTouch;

        /// <summary>
        /// Seconds since the touch began, counted only while Holding is set.
        /// </summary>
        private float _mbTouchingTimeElapsed;
        /// <summary>
        /// Reference point for move and drag deltas; Vector3.zero is the reset value meaning no
        /// reference.
        /// </summary>
        private Vector3 _mbLastScreenposition;
        private InputState _currentInputState;

        private TouchData[] _touches = new TouchData[2];

        /// <summary>
        /// Set by a two-finger gesture or by a touch that starts over UI; single-finger handling
        /// stays off until every finger lifts, so a leftover finger is not read as a tap or drag.
        /// </summary>
        private bool _waitZeroTouch;

        #endregion

        private void OnEnable()
        {
            if (_tutorialFacade == null)
            {
                _tutorialFacade = Frictionless.ServiceFactory.Instance.Resolve<TutorialFacade>();
            }

            // Takes the first current state whose PossibleStateMap value is 0, falling back to
            // CITY_BUILDER when there is none.
            var currentState = UIManager.Instance.CurrentStates
                .FirstOrDefault(i => UIManager.Instance.PossibleStateMap[i] == 0);
            
            UpdateAllowedInputs(currentState ?? "CITY_BUILDER");

            UIManager.Instance.OnAfterViewStateChange += UIManagerOnAfterViewStateChange;
            MessageRouter.AddListener<TutorialFinishedMessage>(OnTutorialFinishedMessageReceived);
        }

        private void OnDisable()
        {
            UIManager.Instance.OnAfterViewStateChange -= UIManagerOnAfterViewStateChange;
            MessageRouter.RemoveListener<TutorialFinishedMessage>(OnTutorialFinishedMessageReceived);
        }

        private void UpdateAllowedInputs(string currentState)
        {
            // In tutorial while a step is active or the on-rails tutorial is not completed.
            var inTutorial = TutorialManagerV2.Instance.StepActive || !_tutorialFacade.OnRailsTutorialCompleted;

            _isAtCityBuilderOnly = UIManagerUtils.IsAtCityBuilderUIStateOnly();
            // E.g. BUILDING_PLACEMENT gives one finger and readable input even outside the city
            // builder; any other state outside the city builder gives two fingers but no reading.
            _forceOnlyOneFingerTouch = _validStatesForInput.Contains(currentState);
            _maximumAllowedTouches = _forceOnlyOneFingerTouch ? 1 : 2;
            _canReadInput = !inTutorial && (_forceOnlyOneFingerTouch || _isAtCityBuilderOnly);

            // Entering BUILDING_PLACEMENT keeps input live at once; every other state starts the
            // delay below.
            if (string.Equals(currentState, "BUILDING_PLACEMENT", StringComparison.Ordinal))
            {
                return;
            }

            _ignoreInputTime = _constDelayAfterStateChange; // prevents accidentally placing buildings
        }

        private void UIManagerOnAfterViewStateChange(string previous, string current, int layer, object ctx)
        {
            UpdateAllowedInputs(current);
        }

        private void OnTutorialFinishedMessageReceived(TutorialFinishedMessage message)
        {
            // Only re-enables reading; the touch limit and the other flags stay as last computed.
            if (UIManagerUtils.IsAtCityBuilderUIStateOnly())
            {
                _canReadInput = true;
            }
        }

        public void Start()
        {
            // Registered in Start and removed in OnDestroy, so these listeners stay active while
            // the object is disabled, which lets InputChanged re-enable it.
            MessageRouter.AddListener<EventForceDraggingImmediate>(OnForceDraggingImmediate);

            _dpi = Screen.dpi > 0 ? Screen.dpi : 160; // Unity Base DPI;

            _eventBegintouch = new EventBeginTouch();
            _eventTap = new EventTapping();
            _eventDrag = new EventDragging();
            _eventZoom = new EventRotateAndZoom();
            _eventStartDrag = new EventStartDragging();
            _eventEndDrag = new EventEndDragging();
            _eventMove = new EventMove();

            // Starts inactive when HOME is among the current states.
            gameObject.SetActive(!UIManager.Instance.CurrentStates.Contains("HOME"));
            MessageRouter.AddListener<SetInputMessage>(InputChanged);
        }

        private void OnDestroy()
        {
            MessageRouter.RemoveListener<SetInputMessage>(InputChanged);
            MessageRouter.RemoveListener<EventForceDraggingImmediate>(OnForceDraggingImmediate);
        }

        private void InputChanged(SetInputMessage messageObject)
        {
            gameObject.SetActive(messageObject.Input == InputSystem.CityInput);
        }

        [UsedImplicitly]
        private void Update()
        {
            // Outside these states even touch polling is skipped.
            if (!UIManagerUtils.IsAtAnyUIState(new[] { "CITY_BUILDER", "PLACEMENT_CONFIRMATION", "BUILDING_PLACEMENT" }))
            {
                return;
            }
            
            // Touches are polled even during the ignore delay, keeping the count current.
            _currentTouchCount = InputHelper.GetTouchData(ref _touches, _maximumAllowedTouches);

            if (_ignoreInputTime > 0)
            {
                _ignoreInputTime -= Time.deltaTime;
                return;
            }

            InputUpdate();
        }

        private void OnForceDraggingImmediate( EventForceDraggingImmediate evt )
        {
            // Only before the hold reaches the drag threshold: sets Dragging and raises one
            // zero-delta drag at the last position; pushing elapsed past 0.3 s makes later holding
            // frames send EventDragging rather than EventStartDragging.
            if ( _mbTouchingTimeElapsed < _constTimeForDrag )
            {
                _currentInputState |= InputState.Dragging;
                _eventDrag.ScreenCoord = _mbLastScreenposition;
                _eventDrag.ScreenDelta = Vector2.zero;
                _eventDrag.InchDelta = Vector2.zero;
                MessageRouter.RaiseMessage( _eventDrag );

                _mbTouchingTimeElapsed = _constTimeForDrag + 0.001f;
            }
        }

        public void InputUpdate()
        {
            if( _currentTouchCount == 0 )
            {
                _waitZeroTouch = false;
            }
            else if( _currentTouchCount > 1 && _canReadInput )
            {
                _waitZeroTouch = true;

                for( var i = 0; i < _currentTouchCount; i++ )
                {
                    // Any live touch over UI cancels the gesture this frame; ended or canceled
                    // touches are not checked.
                    if( _touches[i].Phase != TouchPhase.Ended && _touches[i].Phase != TouchPhase.Canceled && EventSystemUtils.IsPointerOverUIObject( _touches[i].Position, true ) )
                    {
                        return;
                    }
                }

                HandleZoomOrRotate();

                // Lifting either finger resets the state, while _waitZeroTouch stays set so the
                // remaining finger is ignored.
                if( _touches[0].Phase == TouchPhase.Ended || _touches[1].Phase == TouchPhase.Ended )
                {
                    _currentInputState = InputState.None;
                    _mbTouchingTimeElapsed = 0f;
                    _mbLastScreenposition = Vector3.zero;
                }
            }
            else if( _currentTouchCount > 0 && !_waitZeroTouch )
            {
                // A fresh touch starting over UI blocks single-touch handling until all fingers
                // lift.
                if( _currentInputState == InputState.None 
                    && _touches[0].Phase != TouchPhase.Ended 
                    && _touches[0].Phase != TouchPhase.Canceled 
                    && EventSystemUtils.IsPointerOverUIObject( _touches[0].Position, true ) 
                    && _canReadInput )
                {
                    _waitZeroTouch = true;
                    return;
                }
                
                // HandleClickUp clears the flags on release, so HandleMoveOrDrag does nothing on
                // that frame.
                HandleClickDown();
                HandleClickUp();
                HandleMoveOrDrag();
            }
        }

        private void HandleZoomOrRotate()
        {
            if( _touches[0].Phase == TouchPhase.Moved || _touches[1].Phase == TouchPhase.Moved )
            {
                var touch0Current = _touches[0].Position;
                var touch1Current = _touches[1].Position;

                var touch0Previous = touch0Current - _touches[0].DeltaPosition;
                var touch1Previous = touch1Current - _touches[1].DeltaPosition;

                // Holds the previous finger separation, and the next vector the current one, each
                // scaled by screen width and height so the result does not depend on resolution.
                var movingCloserTogether = touch0Previous - touch1Previous;
                movingCloserTogether.x /= Screen.width;
                movingCloserTogether.y /= Screen.height;

                var notMovingApart = touch0Current - touch1Current;
                notMovingApart.x /= Screen.width;
                notMovingApart.y /= Screen.height;

                // E.g. previous 0.5 and current 0.3 give (0.5 - 0.3) * 0.5 = 0.1: positive when
                // fingers pinch together, negative when they spread.
                var zoomAmount = ( movingCloserTogether.magnitude - notMovingApart.magnitude ) * 0.5f;
                _eventZoom.ZoomAmount = zoomAmount;

                var perpendicular = Quaternion.Euler( 0, 0, 90 ) * ( touch1Current - touch0Current );
                // The sign of the previous separation against the perpendicular of the current one
                // gives the turn direction; the angle in degrees is scaled by 0.01, so 20° gives
                // ±0.2.
                var rotationDirection = Mathf.Sign( Vector2.Dot( perpendicular.normalized, touch1Previous - touch0Previous ) );
                var rotationAmount = rotationDirection * Vector2.Angle( touch1Current - touch0Current, touch1Previous - touch0Previous ) * 0.01f;
                _eventZoom.RotationAmount = rotationAmount;

                MessageRouter.RaiseMessage( _eventZoom );
            }
        }

        private void HandleMoveOrDrag()
        {
            if( _currentInputState.Any( InputState.Touching ) && _canReadInput )
            {
                // A hold becomes a move once the finger leaves the start point by more than the
                // threshold, unless a drag already began; clearing Holding stops the timer, so a
                // move can't turn into a drag.
                if( Vector3.Distance( _touches[0].Position, _mbLastScreenposition ) > _constMaxHoldingDistance && _currentInputState.Any( InputState.Holding ) && !_currentInputState.Any( InputState.Dragging ) )
                {
                    _currentInputState |= InputState.Moving;
                    _currentInputState &= ~InputState.Holding;
                }

                if( _currentInputState.Any( InputState.Moving ) )
                {
                    if( Vector2.Distance( _touches[0].Position, _mbLastScreenposition ) > Mathf.Epsilon )
                    {
                        // No event while the reference is the zero reset value, but the position
                        // is still stored so the next frame has a delta.
                        if( _mbLastScreenposition != Vector3.zero )
                        {
                            _eventMove.ScreenDelta = new Vector3( _touches[0].Position.x, _touches[0].Position.y, 0 ) - _mbLastScreenposition;
                            // Pixels to inches, e.g. 80 px at 160 dpi gives 0.5 in.
                            _eventMove.InchDelta = _eventMove.ScreenDelta / _dpi;
                            _eventMove.ScreenPos = _touches[0].Position;
                            MessageRouter.RaiseMessage( _eventMove );
                        }

                        _mbLastScreenposition = _touches[0].Position;
                    }
                }

                if( _currentInputState.Any( InputState.Holding ) )
                {
                    _mbTouchingTimeElapsed += Time.deltaTime;

                    if( _mbTouchingTimeElapsed > _constTimeForDrag )
                    {
                        // The first frame past 0.3 s only sends EventStartDragging; later frames
                        // send deltas from the last position, the first measured from the touch
                        // start because holding never moved the reference.
                        if( !_currentInputState.Any( InputState.Dragging ) )
                        {
                            _currentInputState |= InputState.Dragging;
                            _eventStartDrag.ScreenCoord = _touches[0].Position;
                            MessageRouter.RaiseMessage( _eventStartDrag );
                        }
                        else
                        {
                            _eventDrag.ScreenCoord = _touches[0].Position;
                            _eventDrag.ScreenDelta = new Vector3( _touches[0].Position.x, _touches[0].Position.y, 0 ) - _mbLastScreenposition;
                            _eventDrag.InchDelta = _eventDrag.ScreenDelta / _dpi;

                            MessageRouter.RaiseMessage( _eventDrag );

                            _mbLastScreenposition = _touches[0].Position;
                        }
                    }
                }
            }
        }

        private void HandleClickDown()
        {
            // A new touch sets Touching and Holding, clears Moving and Dragging, and restarts the
            // timer.
            if( _touches[0].Phase == TouchPhase.Began )
            {
                _currentInputState |= InputState.Touching;
                _currentInputState |= InputState.Holding;
                _currentInputState &= ~InputState.Moving;
                _currentInputState &= ~InputState.Dragging;

                _mbTouchingTimeElapsed = 0f;

                _mbLastScreenposition = _touches[0].Position;

                _eventBegintouch.ScreenCoord = _touches[0].Position;

                MessageRouter.RaiseMessage( _eventBegintouch );
            }
        }

        private void HandleClickUp()
        {
            if( _touches[0].Phase == TouchPhase.Ended )
            {
                // A tap needs release within 0.3 s, no move, and the city builder alone, and
                // SpamBlocker can still drop it; otherwise an active drag ends here.
                if( _mbTouchingTimeElapsed < _constTimeForTap && !_currentInputState.Any( InputState.Moving ) && _isAtCityBuilderOnly )
                {
                    _eventTap.ScreenCoord = _touches[0].Position;
                    if ( SpamBlocker.IsSpamFree() )
                    {
                        MessageRouter.RaiseMessage( _eventTap );
                    }
                }
                else if( _currentInputState.Any( InputState.Dragging ) )
                {
                    _eventEndDrag.ScreenCoord = _touches[0].Position;
                    MessageRouter.RaiseMessage( _eventEndDrag );
                }

                // Elapsed time is not reset here; the next Began resets it.
                _currentInputState = InputState.None;
                _mbLastScreenposition = Vector3.zero;
            }
        }
    }
}
