/*
 * Acts as the single front for the prank scene, passing each call to the character, scene, camera,
 * animation, skill, VFX, prop, UI, feedback and reaction managers it receives in its constructor.
 * It also merges four sources of activity into one busy flag: a timed wait, the feedback manager's
 * own busy state, status bar creation and skill start-up. Each change of that flag is announced
 * once through OnBusyStateChanged. RunSkill is the main flow: it clears the view, then a coroutine
 * pings targets, assigns attacker and defenders, loads the skill's props and starts the skill
 * animation. ResetView returns the stage, selections, animations, helpers, reactions and props to
 * their starting state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Branevia.DataStructures;
using Branevia.Pepe.Battle;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Battle.Skills.Effect;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Loader.Data;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Animation;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Character;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.CameraView;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Props;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Reaction;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Scene;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Skill;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Vfx;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Scene;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Actors;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Helpers;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Stages;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Vfx;
using Branevia.Util;
using UnityEngine;
using Branevia.Pepe.Battle.Common;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager
{
    public class PrankViewManager : IPrankViewManager, INotifyBusyState
    {
        #region Private Variables
        private readonly ICharacterManager _characterManager;
        private readonly ISceneManager _sceneManager;
        private readonly ICameraManager _cameraManager;
        private readonly ISceneView _sceneView;
        private readonly IAnimationManager _animationManager;
        private readonly ISkillManager _skillManager;
        private readonly IVfxManager _vfxManager;
        private readonly IPropManager _propManager;
        private readonly UI.IUIManager _uiManager;
        private readonly IFeedbackManager _feedbackManager;
        private readonly IReactionManager _reactionManager;
        /// <summary>
        /// Supplies the fade and ping delays that RunSkillCR waits on before a prank starts.
        /// </summary>
        private readonly SceneComponents.SceneObjects.MaestroSceneObject _maestroSceneObject;

        /// <summary>
        /// Cached result of UpdateBusyState; the other three flags below are its inputs, together
        /// with the feedback manager's IsBusy.
        /// </summary>
        private bool _isBusy;
        /// <summary>
        /// Set for the length of a SetTimedBusyState call and cleared by its delayed
        /// ResetBusyState.
        /// </summary>
        private bool _waitingBusySecs;
        /// <summary>
        /// True while the CreateStatusBars coroutine is still adding bars, one per frame.
        /// </summary>
        private bool _initializingBars;
        /// <summary>
        /// True from RunSkill until RunSkillCR has started the skill animation.
        /// </summary>
        private bool _runningSkill;
        #endregion

        #region Constructor
        public PrankViewManager(ICharacterManager characterManager, ISceneManager sceneManager, ICameraManager cameraManager, ISceneView sceneView, IAnimationManager animationManager, ISkillManager skillManager, IVfxManager vfxManager, IPropManager propManager, UI.IUIManager uiManager, IFeedbackManager feedbcakManager, IReactionManager reactionManager, SceneComponents.SceneObjects.MaestroSceneObject maestroSceneObject)
        {
            _characterManager = characterManager;
            _sceneManager = sceneManager;
            _sceneView = sceneView;
            _animationManager = animationManager;
            _skillManager = skillManager;
            _vfxManager = vfxManager;
            _propManager = propManager;
            _uiManager = uiManager;
            _cameraManager = cameraManager;
            _feedbackManager = feedbcakManager;
            _reactionManager = reactionManager;

            // The bool that the feedback manager passes in is ignored, because UpdateBusyState
            // recomputes the combined state from every flag.
            _feedbackManager.OnBusyStateChanged += UpdateBusyState;

            _maestroSceneObject = maestroSceneObject;
        }

        #endregion

        #region INotifyBusyState
        public event Action<bool> OnBusyStateChanged;
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            private set
            {
                // The event fires only on a real change, so repeated updates to the same value
                // stay silent.
                if (_isBusy != value)
                {
                    _isBusy = value;
                    if (OnBusyStateChanged != null)
                    {
                        OnBusyStateChanged(value);
                    }
                }
            }
        }
        #endregion

        #region IPrankViewManager methods

        public ICameraManager CameraManager
        {
            get
            {
                return _cameraManager;
            }
        }

        void UpdateBusyState(bool newBusyState = false)
        {
            // Busy if any source is active. For example, after a timed wait ends while feedback is
            // still showing, the result stays true and no event fires.
            IsBusy = _waitingBusySecs || _feedbackManager.IsBusy || _initializingBars || _runningSkill;
        }

        public void SetTimedBusyState(float duration)
        {
            // A zero or negative duration leaves the busy state untouched and schedules nothing.
            if (duration <= 0f)
            {
                return;
            }
            _waitingBusySecs = true;
            UpdateBusyState();
            // ResetBusyState runs once the duration has elapsed and clears only the timed flag, so
            // other sources can keep the manager busy.
            EventProxy.InvokeLater(duration, ResetBusyState);
        }

        void ResetBusyState()
        {
            _waitingBusySecs = false;
            UpdateBusyState();
        }

        /// <summary>
        /// Called at the start of every RunSkill. It puts the stage back to Stage1 and clears the
        /// attacker, defenders and UI selection panels. It then restores default animations,
        /// followers, helpers, reactions and any props requested since the last reset.
        /// </summary>
        public void ResetView()
        {
            // This runs before the prank attacker is cleared, so SetStage still reads whichever
            // attacker the character manager holds at this point.
            SetStage(EStage.Stage1);
            SelectAttacker(null, null);
            SelectDefender(null, false, false);
            SetPrankAttacker(null);
            SetPrankDefenders(null);
            _uiManager.HideAttackerSelection();
            _uiManager.HideDefenderSelection();
            _animationManager.ResetToDefault();
            _sceneManager.ResetFollowers();
            _sceneView.ResetDefenderHelpers();
            _sceneView.ClearSubHelpers();
            _reactionManager.ResetReactions();
            _propManager.ResetProps();
        }
        
        public void PlayAnimationState(string sceneObject, string state)
        {
            _animationManager.PlayAnimation(sceneObject, state, false, false);
        }

        public void SelectAttacker(PrankCharacter attacker, IList<PrankCharacter> validTargets)
        {
            // A null attacker only hides the panel, which is how ResetView clears the selection.
            if (attacker == null)
            {
                _uiManager.HideAttackerSelection();
            }
            else
            {
                _uiManager.SetAttackerSkills(attacker, validTargets);
                _uiManager.ShowAttackerSelection(attacker.UniqueId);
                _uiManager.SetupAttackerAvatar(attacker, true);
            }
        }

        public void SelectDefender(PrankCharacter defender, bool isNemesis, bool isInstant)
        {
            if (defender == null)
            {
                _uiManager.HideDefenderSelection();
            }
            else
            {
                _uiManager.ShowDefenderSelection();
                _uiManager.ChangeDefenderSelection(defender.UniqueId, isNemesis, isInstant);
                _uiManager.SetupDefenderAvatar(defender);
            }

        }

        /// <summary>
        /// Looks up the stage scene object by the enum's name. If no such object exists, the method
        /// returns with no change to the camera or the scene.
        /// </summary>
        public void SetStage(EStage stageValue)
        {
            ISceneObject stage = _sceneView.GetSceneObject(stageValue.ToString());
            if (stage == null)
            {
                return;
            }
            var stageComponent = stage.GetSceneComponentOfType<IStageComponent>();
            string cameraId = stageComponent.MainCamera.SceneObject.Identifier;
            bool mirrored = false;
            string attacker = _characterManager.SelectedAttacker;
            if (!string.IsNullOrEmpty(attacker))
            {
                // Mirroring happens only when the selected attacker belongs to Team2 and the stage
                // is Stage2. For example, a Team2 attacker on Stage1 gives false, and with no
                // selected attacker it also stays false.
                mirrored = _characterManager.GetCharacterTeam(attacker) == EPrankTeam.Team2 && (stageValue == EStage.Stage2) ? true : false;
            }
            _cameraManager.SetCamera(cameraId, stageComponent.MirrorCameraReference);
            _sceneManager.SetStage(stageComponent.StageIdentifier, mirrored);
        }

        public void PlayAnimation(ISceneObject sceneObject, string entityState, bool useBlend, bool needToWait)
        {
            _animationManager.PlayAnimation(sceneObject, entityState, useBlend, needToWait);
        }

        public void PlayAnimation(string entity, string entityState, bool useBlend, bool needToWait)
        {
            _animationManager.PlayAnimation(entity, entityState, useBlend, needToWait);
        }

        public void SetDefaultAnim(string identifier, string defaultState)
        {
            _animationManager.SetDefaultAnim(identifier, defaultState);
        }

        public IHelperComponent GetHelper(string helperIdentifier)
        {
            // Passing false means helper objects are included in the search; the method returns
            // null when the identifier is unknown.
            var helper = _sceneView.GetSceneObject(helperIdentifier, false);
            return helper != null ? helper.GetSceneComponentOfType<IHelperComponent>() : null;
        }

        public void SetCamera(string cameraIdentifier)
        {
            // No mirror camera reference is given here, unlike in SetStage.
            _cameraManager.SetCamera(cameraIdentifier, null);
        }

        private void AddCharacterAnimations(string characterIdentifier, Dictionary<string, IList<AnimationClip>> characterAnimations)
        {
            _animationManager.RegisterAnimationStates(characterIdentifier, characterAnimations);
            // Every character added through AddAttacker or AddDefender starts with the "idle"
            // state as its default.
            _animationManager.SetDefaultAnim(characterIdentifier, "idle");
        }

        public void AddAttacker(int order, string characterIdentifier, CharacterData data)
        {
            // The same three steps apply to both sides: register with the character manager, load
            // animations, and create a text feedback slot for the identifier.
            _characterManager.AddAttacker(order, characterIdentifier, data);
            AddCharacterAnimations(characterIdentifier, data.CharacterAnimations);
            _feedbackManager.AddTextFeedback(characterIdentifier);
        }

        public void AddDefender(int order, string characterIdentifier, CharacterData data)
        {
            _characterManager.AddDefender(order, characterIdentifier, data);
            AddCharacterAnimations(characterIdentifier, data.CharacterAnimations);
            _feedbackManager.AddTextFeedback(characterIdentifier);
        }

        public void HideAvatars()
        {
            _uiManager.HideAvatars();
        }

        public void InitializeAllStatusBars(IList<PrankCharacter> allCharacters)
        {
            // EventProxy runs the coroutine; the busy flag stays set until every bar has been
            // created.
            EventProxy.StartCoroutine(CreateStatusBars(allCharacters));
        }

        public IEnumerator CreateStatusBars(IList<PrankCharacter> allCharacters)
        {
            _initializingBars = true;
            UpdateBusyState();
            for (var i = 0; i < allCharacters.Count; i++)
            {
                var character = allCharacters[i];
                // Any team other than Team1 is labelled "defender".
                string teamString = (character.Team == EPrankTeam.Team1) ? "attacker" : "defender";
                // For example, a Team1 character named "Bob" gets the prefix "attacker_bob".
                string tutorialMarkerPrefix = (teamString + "_" + character.Name).ToLower();
                _uiManager.AddStatusBar(character.GameItemId, character.UniqueId, tutorialMarkerPrefix);
                // Each new bar starts visible, showing current health against base health.
                ShowStatusBar(character.UniqueId, true, character.Stats.Health.CurrentValue, character.Stats.Health.BaseValue);
                // Waits one frame per character, which spreads bar creation over as many frames as
                // there are characters.
                yield return null;
            }

            _initializingBars = false;
            UpdateBusyState();
        }

        public void RemoveAllStatusBars()
        {
            // Removes bars by the identifiers that the character manager currently holds, not by
            // the list passed to CreateStatusBars.
            for (int i = 0; i < _characterManager.AllCharacters.Length; i++)
            {
                _uiManager.RemoveStatusBar(_characterManager.AllCharacters[i].Identifier);
            }
        }

        public void RemoveStatusBar(ISceneObject sceneObject)
        {
            _uiManager.RemoveStatusBar(sceneObject.Identifier);
        }

        public void RemoveBossAndSpecialBuffFeedbacks(ISceneObject sceneObject)
        {
            _feedbackManager.RemovePersistentBuffFeedback(sceneObject);
        }

        public void ShowStatusBar(string sceneObjectId, bool visibility, int currentHealth, int maxHealth)
        {
            _uiManager.ShowStatusBar(sceneObjectId, visibility, currentHealth, maxHealth);
        }

        public void StealthDefenderSelection(string currentDefenderId, string stealthDefenderId)
        {
            _uiManager.StealthDefenderSelection(currentDefenderId, stealthDefenderId);
        }

        public void TauntDefenderSelection(string currentDefenderId, string invalidDefenderId, IList<string> tauntDefenderIds)
        {
            _uiManager.TauntDefenderSelection(currentDefenderId, invalidDefenderId, tauntDefenderIds);
        }

        public void UpdateCharacterActionTimer(string sceneObjectId, float fromValue, float toValue, float animationDuration)
        {
            _uiManager.UpdateActionTimerBar(sceneObjectId, fromValue, toValue, animationDuration);
        }

        public void PingCharacterActionTimer(string sceneObjectId)
        {
            _uiManager.PingActionTimerBar(sceneObjectId);
        }

        public void ResetFeedbackSystem()
        {
            _feedbackManager.ResetFeedbackSystem();
        }

        /// <summary>
        /// Both ids are first mapped through the scene view's overrides. If the asset does not
        /// resolve to a registered prop, nothing happens.
        /// </summary>
        public void PrepareMultitargetHelper(string assetId, string helperId)
        {
            string propId = _sceneView.GetOverriddenId(assetId);
            if (_propManager.IsProp(propId))
            {
                string multiPrankHelperId = _sceneView.GetOverriddenId(helperId);
                // The pooled list is disposed at the end of the using block.
                using (var multiPrankHelpers = PooledList<ISceneObject>.Get())
                {
                    // Gathers the helper objects under the resolved id, including helpers, and
                    // asks for one prop per helper. For example, 3 helpers give
                    // RequestProps(propId, 3), which tops up to 3 instances.
                    _sceneView.GetSceneObjects(multiPrankHelperId, false, multiPrankHelpers);
                    _propManager.RequestProps(propId, multiPrankHelpers.Count);
                }
            }
        }

        #endregion IPrankViewManager methods

        #region ISkillBehaviour
        public void ProcessFeedbacks(IEnumerable<BaseEffectOutcome> outcomes)
        {
            _feedbackManager.ProcessFeedbacks(outcomes);
        }

        public void FlushFeedbacksDelayed(float delay)
        {
            _feedbackManager.FlushFeedbacksDelayed(delay);
        }

        public void FlushFeedbacks()
        {
            _feedbackManager.FlushFeedbacks();
        }

        public void FlushFeedbacks(int feedbackStep)
        {
            _feedbackManager.FlushFeedbacks(feedbackStep);
        }

        public void HideAllFeedback()
        {
            _feedbackManager.HideAllTextFeedback();
        }

        #endregion ISkillBehaviour

        #region ISkillManager
        public void AddSkill(string characterSceneId, SkillInfo skillInfo)
        {
            _skillManager.RegisterCharacterSkill(characterSceneId, skillInfo);
        }

        public void RunSkill(RunSkillData runSkillData)
        {
            SkillInfo skillInfo = _skillManager.GetSkillInfo(runSkillData.AttackerId, runSkillData.SkillId);
            // An unknown attacker and skill pair returns without resetting the view or becoming
            // busy.
            if (skillInfo == null)
            {
                return;
            }
            // The view is cleared before the busy flag is raised, so the coroutine begins from the
            // default stage with no selections.
            ResetView();
            _runningSkill = true;
            IsBusy = true;
            EventProxy.StartCoroutine(RunSkillCR(runSkillData, skillInfo));
        }

        IEnumerator RunSkillCR(RunSkillData runSkillData, SkillInfo skillInfo)
        {
            string attackerId = runSkillData.AttackerId;
            // The id collections are taken into pooled lists, each of which the coroutine disposes
            // after its last use.
            var defenderIds = PooledList<string>.Get(runSkillData.DefenderIds);
            var allyIds = PooledList<string>.Get(runSkillData.AllyIds);
            var enemyIds = PooledList<string>.Get(runSkillData.EnemyIds);
            var nemesisIds = PooledList<string>.Get(runSkillData.NemesisIds);
            _uiManager.HideAttackerSelection();
            _uiManager.HideDefenderSelection();
            float fadeTime = _maestroSceneObject.SelectedTargetFadeTime;
            // Delays of 0.03 seconds or less are skipped, so the ping follows in the same frame.
            if (fadeTime > 0.03f)
            {
                yield return new WaitForSeconds(fadeTime);
            }
            _uiManager.PingPrankTargets(allyIds, enemyIds, nemesisIds);
            // Ally, enemy and nemesis lists are no longer needed after the ping; the defender list
            // lives on until SetPrankDefenders has used it.
            allyIds.Dispose();
            enemyIds.Dispose();
            nemesisIds.Dispose();

            float delayBeforePrank = _maestroSceneObject.PingTargetDelayBeforePrank;
            if (delayBeforePrank > 0.03f)
            {
                yield return new WaitForSeconds(delayBeforePrank);
            }

            // The helper count is set before the defenders are assigned, so there is one helper
            // slot per defender.
            _sceneView.SetDefenderHelperCount(defenderIds.Count);

            SetPrankAttacker(attackerId);
            SetPrankDefenders(defenderIds);
            defenderIds.Dispose();

            // This runs after SetPrankAttacker, so the mirroring check in SetStage sees this
            // prank's attacker.
            SetStage(EStage.Stage1);

            // For each prop the skill uses, the slot key is redirected to the prop's id, its
            // animation states are registered, and at least one instance is made available.
            foreach (var prop in skillInfo.UsedProps)
            {
                _sceneView.OverrideSceneObjectId(prop.Key, prop.Value.Id);
                _animationManager.RegisterAnimationStates(prop.Value.Id, prop.Value.PropAnimations);
                _propManager.RequestProps(prop.Value.Id, 1);
            }

            _skillManager.PlaySkillAnimation(attackerId, skillInfo.PrankId);

            // The busy flag drops once the animation has started, not when it finishes. From then
            // on, only the other sources, such as feedback, keep the manager busy.
            _runningSkill = false;
            UpdateBusyState();
        }

        #endregion ISkillManager

        #region ICharacterManager
        public void SetPrankAttacker(string attackerIdentifier)
        {
            _characterManager.SetPrankAttacker(attackerIdentifier);
            _sceneManager.SetAttacker(attackerIdentifier);
        }

        public void SetPrankDefenders(IList<string> defenderIdentifiers)
        {
            _characterManager.SetPrankDefenders(defenderIdentifiers);
            _sceneManager.SetDefenders(defenderIdentifiers);
        }
        #endregion ICharacterManager

        #region IVfxManager
        public void AddVfxPrefab(string vfxId, IVfxSceneObject vfxSceneObject)
        {
            _vfxManager.AddVfxPrefab(vfxId, vfxSceneObject);
        }

        public void AddPropPrefab(string propId, Transform propPrefab)
        {
            _propManager.AddPropPrefab(propId, propPrefab);
        }

        public void PlayVfx(string vfxId, string helperId)
        {
            _vfxManager.PlayVfxOneShotAndFollow(vfxId, helperId);
        }

        public void PlayVfxFixed(string vfxId, string helperId)
        {
            _vfxManager.PlayVfxOneShotAtPosition(vfxId, helperId);
        }
        #endregion IVfxManager

        #region ISceneManager
        public void AimSceneObject(string src, string target)
        {
            _sceneManager.AimObject(src, target);
        }

        public void SetRegion(RegionData regionData)
        {
            _sceneManager.SetRegion(regionData);
        }

        public RegionData GetRegion()
        {
            return _sceneManager.GetRegion();
        }
        #endregion ISceneManager

        #region IUiManager

        public void ShowAvatars()
        {
            _uiManager.ShowAvatars();
        }

        public void ShowEndMatch(BattleInstance endedBattleInstance, int stars)
        {
            _uiManager.ShowEndMatch(endedBattleInstance, stars);
        }

        public void ShowAttackerSkills()
        {
            _uiManager.ShowAttackerSkills();
        }

        public void HideAttackerSkills()
        {
            _uiManager.HideAttackerSkills();
        }
        #endregion IUiManager

        #region IReactionManager
        public void SetReactions(IEnumerable<BaseEffectOutcome> outcomes)
        {
            _reactionManager.SetReactions(outcomes);
        }

        public void SetReactions(Dictionary<string, ESkillReaction> reactions)
        {
            _reactionManager.SetReactions(reactions);
        }

        public void ExecuteAttackerReaction()
        {
            _reactionManager.ExecuteAttackerReaction();
        }

        public void ExecuteDefendersReactions()
        {
            _reactionManager.ExecuteDefendersReactions();
        }

        #endregion IReactionManager

        #region StageView Methods

        public ISceneObject GetSceneObject(string objectIdentifier, bool excludeHelpers = true)
        {
            return _sceneView.GetSceneObject(objectIdentifier, excludeHelpers);
        }

        public void GetSceneObjects(string sceneObjectId, bool excludeHelpers, IList<ISceneObject> list)
        {
            _sceneView.GetSceneObjects(sceneObjectId, excludeHelpers, list);
        }

        public Vector3 GetAttackerPosition()
        {
            return _sceneManager.GetAttackerPosition();
        }

        /// <summary>
        /// Calls the actor directly instead of going through a sub-manager.
        /// </summary>
        public void PlayFadeOutAnimation(SceneActor sceneActor)
        {
            sceneActor.PlayFadeOutAnimation();
        }

        #endregion StageView Methods

        #region Characters Methods
        public void AddPersonalityBuff(string characterId, ISkill providerSkill)
        {
            _uiManager.AddPersonalitySkillBuff(characterId, providerSkill);
        }
        public void RemovePersonalityBuff(string characterId, ISkill providerSkill)
        {
            _uiManager.RemovePersonalitySkillBuff(characterId, providerSkill);
        }

        #endregion Characters Methods
        public void ForceEndClip()
        {
            _animationManager.ForceEndClip();
        }
    }
}
