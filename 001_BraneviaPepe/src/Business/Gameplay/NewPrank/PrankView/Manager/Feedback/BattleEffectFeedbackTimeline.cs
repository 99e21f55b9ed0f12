/*
 * Plays one feedback clip on one scene object by stepping through the AnimationClip's events on
 * its own timer instead of through an Animator. On each EventProxy update the timer grows by the
 * frame time and at most one due event fires; its function name is read as a space-separated
 * command and becomes an idle-animation, VFX or material request on the owning manager. After the
 * last event the timeline clears itself, stops listening and pushes itself into the manager's
 * pool, where Recycle can restart it with new data.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback.FeedbackEventArgs;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using UnityEngine;
using Branevia.Util;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback
{
    public class BattleEffectFeedbackTimeline
    {
        private readonly BattleEffectFeedbackManager _battleEffectFeedbackManager;
        private readonly MaterialSwapManager _materialManager;
        private FeedbackAssetHolder _feedbackAssetHolder;

        /// <summary>
        /// Index of the next clip event to fire. Events fire in array order, at most one per step,
        /// so two events due in the same frame fire on consecutive frames.
        /// </summary>
        private int _animationEventCounter;
        /// <summary>
        /// Seconds since this run started, summed from Time.deltaTime.
        /// </summary>
        private float _timer;
        private int _changeCount;

        private ISceneObject _sceneObject;
        private string _effectType;

        /// <summary>
        /// Command keywords: the first word of an event's function name selects idle, vfx or mat,
        /// and the third word is the modifier, where blink expects a wait value as a fourth word.
        /// </summary>
        private const char _spaceSeparator = ' ';
        private const string _vfxString = "vfx";
        private const string _matString = "mat";
        private const string _blinkModString = "blink";
        private const string _idleAnimationString = "idle";

        /// <summary>
        /// Stops Clear from running twice, and tells InitTimelineStep whether the first step
        /// already finished the clip.
        /// </summary>
        private bool _cleared;

		public BattleEffectFeedbackTimeline(BattleEffectFeedbackManager battleEffectFeedbackManager, string effectType, FeedbackAssetHolder assetHolder, ISceneObject sceneObject, int changeCount = 0)
        {
            _battleEffectFeedbackManager = battleEffectFeedbackManager;
            _effectType = effectType;
            _feedbackAssetHolder = assetHolder;
            _sceneObject = sceneObject;
            _changeCount = changeCount;
            InitTimelineStep();
        }

        /// <summary>
        /// Restarts a pooled instance with new data; the manager reference stays, and Clear has
        /// already zeroed the timer and event index.
        /// </summary>
        public void Recycle(string effectType, FeedbackAssetHolder assetHolder, ISceneObject sceneObject, int changeCount = 0)
        {
            _effectType = effectType;
            _feedbackAssetHolder = assetHolder;
            _sceneObject = sceneObject;
            _changeCount = changeCount;
            InitTimelineStep();
        }

        /// <summary>
        /// Resets the per-run state, removes the update listener and returns this instance to the
        /// manager's pool; the _cleared guard makes sure it is pooled only once per run.
        /// </summary>
        private void Clear()
        {
            if (_cleared)
            {
                return;
            }

            _cleared = true;
            _effectType = string.Empty;
            _feedbackAssetHolder = null;
            _sceneObject = null;
            _changeCount = 0;
            _timer = 0;
            _animationEventCounter = 0;
            EventProxy.OnUpdate.RemoveListener(TimelineStep);

            // Add it back to pool to recycle
            _battleEffectFeedbackManager.PushToStack(this);
        }

        /// <summary>
        /// The first step runs at once, so a clip whose single event is due immediately fires it,
        /// clears, and never subscribes to updates.
        /// </summary>
        private void InitTimelineStep()
        {
            _cleared = false;
            TimelineStep();

            if (!_cleared)
            {
                EventProxy.OnUpdate.AddListener(TimelineStep);
            }
        }

        /// <summary>
        /// Example: events at 0 and 0.5 seconds with 0.25-second frames. Step one (timer 0.25)
        /// fires event 0, and step two (timer 0.5) fires event 1 and then clears.
        /// </summary>
        private void TimelineStep()
        {
            _timer += Time.deltaTime;
            if (_timer >= _feedbackAssetHolder.TimelineClip.events[_animationEventCounter].time)
            {
                PlayFeedback(_feedbackAssetHolder.TimelineClip.events[_animationEventCounter].functionName);
                _animationEventCounter += 1;
            }

            if (_animationEventCounter >= _feedbackAssetHolder.TimelineClip.events.Length)
            {
                Clear();
            }
        }

        /// <summary>
        /// Parses one event name. Example: "mat 0.3 blink 0.1" gives keyword mat, a transition of
        /// 0.3 seconds, modifier blink and a blink wait of 0.1.
        /// </summary>
        private void PlayFeedback(string functionName)
        {
            string[] commandParts = functionName.Split(_spaceSeparator);

            // Idle commands skip CanFeedbackPlay and need only the state name as their second
            // word.
            if (string.Equals(commandParts[0], _idleAnimationString, System.StringComparison.OrdinalIgnoreCase))
            {
                string sceneObjectId = _sceneObject.Identifier;
                string idleStateName = commandParts[1];

                var eventArgs = new IdleAnimationEventArgs
                {
                    SceneObjectId = sceneObjectId,
                    IdleStateName = idleStateName,
                    ChangeAmount = _changeCount
                };
                _battleEffectFeedbackManager.OnChangeIdleAnimation(eventArgs);
                return;
            }

            // Every other command needs a keyword, a value and a modifier.
            if (commandParts.Length < 3)
            {
                Debug.LogError(_effectType + " VFX wrong command: " + functionName);
                return;
            }

            string modifier = commandParts[2];

            // The check records this holder for the target, so a second vfx or mat event of the
            // same clip on the same target is refused until the manager clears its record.
            bool playFeedback = _battleEffectFeedbackManager.CanFeedbackPlay(_sceneObject, _feedbackAssetHolder);

            if (playFeedback)
            {
                if (commandParts[0].Equals(_vfxString, System.StringComparison.OrdinalIgnoreCase))
                {
                    var playVfxEvent = new PlayVfxEventArgs
                    {
                        Target = _sceneObject,
                        VfxTag = commandParts[1],
                        VfxModifier = modifier,
                        EffectType = _effectType, 
                        ChangeCount = _changeCount
                    };
                    _battleEffectFeedbackManager.PlayVfxCall(playVfxEvent);
                }
                else if (commandParts[0].Equals(_matString))
                {
                    // Unlike the vfx keyword, mat is compared case-sensitively here and in the
                    // refused branch below.
                    PlayMaterialEventArgs playMaterialEvent = new PlayMaterialEventArgs();
                    playMaterialEvent.EffectColor = _feedbackAssetHolder.ColorChange;
                    playMaterialEvent.EffectType = _effectType;
                    // Clip data uses a dot as decimal separator, so values are parsed with the
                    // invariant culture.
                    playMaterialEvent.TransitionDuration = System.Convert.ToSingle(commandParts[1], System.Globalization.CultureInfo.InvariantCulture);
                    playMaterialEvent.Modifier = modifier;
                    playMaterialEvent.Target = _sceneObject;
                    playMaterialEvent.ChangeCount = _changeCount;
                    // Blink reads the wait amount from a fourth word; with any other modifier
                    // BlinkWaitAmount stays 0.
                    if (commandParts[2].Equals(_blinkModString, System.StringComparison.OrdinalIgnoreCase))
                    {
                        playMaterialEvent.BlinkWaitAmount = System.Convert.ToSingle(commandParts[3], System.Globalization.CultureInfo.InvariantCulture);
                    }

                    _battleEffectFeedbackManager.PlayMaterialCall(playMaterialEvent);
                }
                else
                {
                    Debug.LogError(_effectType + " VFX wrong command: " + functionName);
                }
            }
            else
            {
                // A refused command is dropped unless its modifier is persist. A persist mat
                // command still sends its change count and its transition time, taken from the
                // second word, to the material player; a persist vfx command does nothing.
                if (!modifier.Equals("persist"))
                {
                    return;
                }

                if (commandParts[0].Equals(_matString))
                {
                    _battleEffectFeedbackManager.UpdateMaterialEffectCount(_effectType, _sceneObject, _changeCount, System.Convert.ToSingle(commandParts[1], System.Globalization.CultureInfo.InvariantCulture));
                }
            }
        }        
    }
}
