/*
 * Collects effect feedback requests during a step, then turns each request whose effect key has
 * configured assets into a timeline that replays the clip's animation events as VFX, material or
 * idle-animation commands. PlayEffectFeedback only queues a request. DispatchFeedbackClips first
 * finds the highest clip priority among the queued requests, then starts or recycles a
 * BattleEffectFeedbackTimeline for each one, and finally clears the queue and the per-target
 * record of playing clips. Timelines call back into CanFeedbackPlay to limit clips per target, and
 * into PlayVfxCall, PlayMaterialCall and OnChangeIdleAnimation, whose events the constructor wires
 * to the three feedback players. A coroutine fills the clip lookup map once the configuration
 * asset has loaded.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Animation;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback.FeedbackEventArgs;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback.FeedbackPlayers;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Vfx;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Branevia.Util;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback
{
    public class BattleEffectFeedbackManager
    {
        /// <summary>
        /// Raised through PlayVfxCall; the constructor subscribes the VFX player, and the two
        /// events below get the material and idle players the same way.
        /// </summary>
        public event EventHandler<PlayVfxEventArgs> PlayVfx;
        public event EventHandler<PlayMaterialEventArgs> PlayMaterial;
        public event EventHandler<IdleAnimationEventArgs> ChangeIdleAnimation;

        /// <summary>
        /// One queued request from PlayEffectFeedback: the effect key looked up in _vfxClipMap, the
        /// scene object to play on, and the signed change count handed on to the timeline.
        /// </summary>
        private struct FeedbackSettings
        {
            public string EffectString;
            public ISceneObject Target;
            public int ChangeCount;
        }

        /// <summary>
        /// Buff VFX managers keyed by string and shared with the VFX player; this class creates the
        /// map but adds nothing to it.
        /// </summary>
        public Dictionary<string, IBuffVfxManager> BuffVfxManagerMap { get; private set; }
        public IVfxManager VfxManager { get; private set; }

        /// <summary>
        /// Requests queued since the last dispatch; DispatchFeedbackClips empties it when it
        /// finishes.
        /// </summary>
        private List<FeedbackSettings> _feedbackSettingsList;
        /// <summary>
        /// For each target, the asset holders already allowed to play in the current dispatch
        /// round. Initialize creates it, so CanFeedbackPlay and DispatchFeedbackClips need
        /// Initialize to have run first.
        /// </summary>
        private Dictionary<ISceneObject, HashSet<FeedbackAssetHolder>> _playingClipsMap;

        private BattleEffectFeedbackScriptableObject _battleEffectFeedbackScriptableObject;
        /// <summary>
        /// Effect key to its assets, filled from both config lists. Status entries are added first,
        /// so a name that appears in both lists keeps its status entry.
        /// </summary>
        private readonly Dictionary<string, FeedbackAssetHolder> _vfxClipMap;
        /// <summary>
        /// Pool of finished timelines: a timeline pushes itself here when it clears, and
        /// SetUpTimelines pops from it before it constructs a new one.
        /// </summary>
        private readonly Stack<BattleEffectFeedbackTimeline> _timelineStack;
        private VfxFeedbackPlayer _vfxPlayer;
        private MaterialFeedbackPlayer _matPlayer;
        private readonly IdleAnimationFeedbackPlayer _idlePlayer;

        /// <summary>
        /// Most clips allowed per target per dispatch round, read from the config; a value of zero
        /// or less blocks every clip that is not force-played.
        /// </summary>
        private int _maxVfxPerCharacter;
        /// <summary>
        /// Highest Priority among the queued clips, recomputed at the start of each dispatch;
        /// unforced clips below it are refused.
        /// </summary>
        private int _highestClipPriority;

        public BattleEffectFeedbackManager(IVfxManager vfxManager, IAnimationManager animationManager)
        {
            VfxManager = vfxManager;
            _feedbackSettingsList = new List<FeedbackSettings>();
            _timelineStack = new Stack<BattleEffectFeedbackTimeline>();
            BuffVfxManagerMap = new Dictionary<string, IBuffVfxManager>();
            _vfxClipMap = new Dictionary<string, FeedbackAssetHolder>();

            //VFX
            _vfxPlayer = new VfxFeedbackPlayer(BuffVfxManagerMap, VfxManager);
            PlayVfx += _vfxPlayer.PlayVfx;

            // MATERIAL
            _matPlayer = new MaterialFeedbackPlayer();
            PlayMaterial += _matPlayer.PlayMaterial;

            // IDLE
            _idlePlayer = new IdleAnimationFeedbackPlayer(animationManager);
            ChangeIdleAnimation += _idlePlayer.ChangeIdleAnimation;

            // Loading waits on the config singleton, so it runs as a coroutine; until it ends, the
            // clip map stays empty and _playingClipsMap is not yet created.
            EventProxy.StartCoroutine(Initialize());
        }

        private IEnumerator Initialize()
        {
            // WaitUntil polls once per frame until the load callback in
            // BattleEffectFeedbackScriptableObject.LoadInstance sets Instance.
            yield return new WaitUntil(() => BattleEffectFeedbackScriptableObject.Instance != null);

            _playingClipsMap = new Dictionary<ISceneObject, HashSet<FeedbackAssetHolder>>();
            _maxVfxPerCharacter = BattleEffectFeedbackScriptableObject.Instance.MaxVfxPerCharacter;

            var statusEffectVfxList = BattleEffectFeedbackScriptableObject.Instance.StatusVfxList;
            var statusEffectVfxCount = statusEffectVfxList.Count;
            for (int i = 0; i < statusEffectVfxCount; i++)
            {
                // An entry without a timeline clip is logged and skipped, because a timeline steps
                // through that clip's events.
                if (statusEffectVfxList[i].FeedbackAssets.TimelineClip == null)
                {
                    Debug.LogError("Missing VFX Timeline Clip for Status Effect: " + statusEffectVfxList[i].StatusEffectType);
                    continue;
                }

                // The key is the enum member's name, so dispatch finds a clip only for an effect
                // string equal to a member name, such as "HealEffect"; a duplicate key keeps the
                // first entry and logs an error.
                var key = statusEffectVfxList[i].StatusEffectType.ToString();
                if (!_vfxClipMap.ContainsKey(key))
                {
                    _vfxClipMap.Add(key, statusEffectVfxList[i].FeedbackAssets);
                }
                else
                {
                    Debug.LogError("Can't add two different clips for the same Status Effect: " + key);
                }
            }

            var effectVfxList = BattleEffectFeedbackScriptableObject.Instance.EffectVfxList;
            var effectVfxCount = effectVfxList.Count;
            for (int i = 0; i < effectVfxCount; i++)
            {
                if (effectVfxList[i].FeedbackAssets.TimelineClip == null)
                {
                    Debug.LogError("Missing VFX Timeline Clip for Battle Effect: " + effectVfxList[i].EffectType);
                    continue;
                }

                // Battle effects go into the same map as status effects, so a name already added
                // from the status list is reported here as a duplicate.
                var key = effectVfxList[i].EffectType.ToString();
                if (!_vfxClipMap.ContainsKey(key))
                {
                    _vfxClipMap.Add(key, effectVfxList[i].FeedbackAssets);
                }
                else
                {
                    Debug.LogError("Can't add two different clips for the same Battle Effect: " + key);
                }
            }

            yield return null;
        }

        /// <summary>
        /// Decides whether a timeline may play its clip on a target, and records each accepted clip
        /// for that target. Unforced clips are refused when the limit is zero or less, when their
        /// priority is below the last dispatch's highest, when the same holder is already recorded
        /// for the target, or when the target already holds the limit. Example with limit 2:
        /// holders A and B are accepted, C is refused, and a second call for A is refused.
        /// </summary>
        public bool CanFeedbackPlay(ISceneObject target, FeedbackAssetHolder feedbackAssetHolder)
        {
            // Forced clips skip every check but are still recorded, so they count toward the limit
            // for later unforced clips on the same target.
            if (feedbackAssetHolder.ForcePlay)
            {
                if (!_playingClipsMap.TryGetValue(target, out var playingClips))
                {
                    playingClips = new HashSet<FeedbackAssetHolder>();
                    _playingClipsMap.Add(target, playingClips);
                }

                playingClips.Add(feedbackAssetHolder);
                return true;
            }

            if (_maxVfxPerCharacter <= 0)
            { 
                return false;
            }

            if (feedbackAssetHolder.Priority < _highestClipPriority)
            {
                return false;
            }

            // First clip for this target in the round; the limit is at least 1 here, so it is
            // accepted and recorded.
            if (!_playingClipsMap.TryGetValue(target, out var clipCount))
            {
                clipCount = new HashSet<FeedbackAssetHolder>();
                clipCount.Add(feedbackAssetHolder);
                _playingClipsMap.Add(target, clipCount);
                return true;
            }

            if (clipCount.Contains(feedbackAssetHolder))
            {
                return false;
            }

            if (clipCount.Count >= _maxVfxPerCharacter)
            {
                return false;
            }

            clipCount.Add(feedbackAssetHolder);
            return true;
        }

        /// <summary>
        /// Timelines call this for persistent material commands that CanFeedbackPlay refused, so
        /// the change count and transition time still reach the material player.
        /// </summary>
        public void UpdateMaterialEffectCount(string effectType, ISceneObject target, int changeCount, float transitionTime)
        {
            _matPlayer.UpdateStatusEffectCount(effectType, target, changeCount, transitionTime);
        }

        /// <summary>
        /// Reuses a pooled timeline when one is free, else constructs one; either way the timeline
        /// runs its first step before this returns. Nothing here stores the timeline: its update
        /// listener drives it, and it returns itself to the pool when done.
        /// </summary>
        public void SetUpTimelines(string effectType, FeedbackAssetHolder assetHolder, ISceneObject sceneTarget, int changeCount)
        {
            if (_timelineStack.Count == 0)
            {
                new BattleEffectFeedbackTimeline(this, effectType, assetHolder, sceneTarget, changeCount);
                return;
            }

            var vfxTimeline = _timelineStack.Pop();
            vfxTimeline.Recycle(effectType, assetHolder, sceneTarget, changeCount);
        }

        /// <summary>
        /// Only queues the request; nothing plays until DispatchFeedbackClips runs, and a request
        /// whose key has no configured clip is dropped there without a log.
        /// </summary>
        public void PlayEffectFeedback(string effectType, ISceneObject sceneTarget, int changeCount = 0)
        {
            FeedbackSettings settings;
            settings.EffectString = effectType;
            settings.Target = sceneTarget;
            settings.ChangeCount = changeCount;

            _feedbackSettingsList.Add(settings);
        }

        /// <summary>
        /// A timeline calls this from its Clear so the instance can be recycled.
        /// </summary>
        public void PushToStack(BattleEffectFeedbackTimeline vfxTimeline)
        {
            _timelineStack.Push(vfxTimeline);
        }

        /// <summary>
        /// Raises the event only when it has a subscriber; the two methods below follow the same
        /// pattern.
        /// </summary>
        public void PlayVfxCall(PlayVfxEventArgs playVfxEvent)
        {
            if (PlayVfx != null)
            {
                PlayVfx(this, playVfxEvent);
            }
        }

        public void PlayMaterialCall(PlayMaterialEventArgs playMaterialEvent)
        {
            if (PlayMaterial != null)
            {
                PlayMaterial(this, playMaterialEvent);
            }
        }

        public void OnChangeIdleAnimation(IdleAnimationEventArgs eventArgs)
        {
            if (ChangeIdleAnimation != null)
            {
                ChangeIdleAnimation(this, eventArgs);
            }
        }

        /// <summary>
        /// Two passes over the queue. The first finds the highest priority among requests that have
        /// a clip, so CanFeedbackPlay can refuse lower-priority clips started in the second pass.
        /// Example: clips with priorities 1, 3 and 3 set the threshold to 3, so the priority-1
        /// clip's unforced events are refused. Starting from 0 means a clip with a negative
        /// priority is refused unless forced.
        /// </summary>
        public void DispatchFeedbackClips()
        {
            _highestClipPriority = 0;
            for (int i = 0; i < _feedbackSettingsList.Count; i++)
            {
                if (_vfxClipMap.TryGetValue(_feedbackSettingsList[i].EffectString, out var assetHolder))
                {
                    if (assetHolder.Priority > _highestClipPriority)
                    {
                        _highestClipPriority = assetHolder.Priority;
                    }
                }
            }

            for (int i = 0; i < _feedbackSettingsList.Count; i++)
            {
                if (_vfxClipMap.TryGetValue(_feedbackSettingsList[i].EffectString, out var assetHolder))
                {
                    SetUpTimelines(_feedbackSettingsList[i].EffectString, assetHolder, _feedbackSettingsList[i].Target, _feedbackSettingsList[i].ChangeCount);
                    continue;
                }
            }

            // Reset Data
            _feedbackSettingsList.Clear();
            // Clearing the per-target record after setup makes the limits count per dispatch:
            // events that fire in later frames are checked against a fresh record.
            _playingClipsMap.Clear();
        }

        /// <summary>
        /// Finalizer that drops the VFX and material event subscribers.
        /// </summary>
        ~BattleEffectFeedbackManager()
        {
            PlayVfx = null;
            PlayMaterial = null;
        }
    }
}
