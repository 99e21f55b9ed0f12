/*
 * Single facade for the prank view. It takes loaded characters, skills, props and vfx, sets
 * camera, stage and region, plays animations and vfx, and runs skills. It turns effect outcomes
 * into reactions and feedback. Many methods mirror the narrower managers in this folder, such as
 * feedback flushing, reactions and default animations. Busy state lets callers check whether
 * presentation is still running.
 */
using System.Collections.Generic;
using UnityEngine;
using Branevia.Pepe.Battle;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Battle.Skills.Effect;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Loader.Data;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.CameraView;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Reaction;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Skill;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Actors;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Stages;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Vfx;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager
{
    public interface IPrankViewManager : INotifyBusyState
    {
        /// <summary>
        /// Exposes the camera manager directly, since stage camera shaking is not wrapped by this
        /// interface.
        /// </summary>
        ICameraManager CameraManager { get; }

        /// <summary>
        /// Same parameters as ICharacterManager.AddAttacker and AddDefender: team order, scene
        /// identifier and loaded CharacterData.
        /// </summary>
        void AddAttacker(int order, string characterIdentifier, CharacterData data);
        void AddDefender(int order, string characterIdentifier, CharacterData data);
        void AddPersonalityBuff(string characterId, ISkill providerSkill);
        void AddPropPrefab(string propId, Transform propPrefab);
        void AddSkill(string characterSceneId, SkillInfo skillInfo);
        void AddVfxPrefab(string vfxId, IVfxSceneObject vfxSceneObject);
        /// <summary>
        /// Takes two scene object identifiers, source first and target second.
        /// </summary>
        void AimSceneObject(string src, string target);
        void ExecuteAttackerReaction();
        void ExecuteDefendersReactions();
        void FlushFeedbacks();
        void FlushFeedbacks(int feedbackStep);
        /// <summary>
        /// The three flush variants match IFeedbackManager: flush everything, flush one feedback
        /// step, or flush after a float delay.
        /// </summary>
        void FlushFeedbacksDelayed(float delay);
        void ForceEndClip();
        Vector3 GetAttackerPosition();
        IHelperComponent GetHelper(string helperIdentifier);
        RegionData GetRegion();
        /// <summary>
        /// Helpers are excluded by default; pass false to include them in the lookup.
        /// </summary>
        ISceneObject GetSceneObject(string sceneObjectIdentifier, bool excludeHelpers = true);
        /// <summary>
        /// Fills a list supplied by the caller instead of returning a new one, so the caller can
        /// reuse it.
        /// </summary>
        void GetSceneObjects(string sceneObjectId, bool excludeHelpers, IList<ISceneObject> list);
        void HideAllFeedback();
        void HideAttackerSkills();
        void HideAvatars();
        void InitializeAllStatusBars(IList<PrankCharacter> allCharacters);
        void PingCharacterActionTimer(string sceneObjectId);
        /// <summary>
        /// The two overloads take the target by identifier or by scene object, like
        /// IAnimationManager.PlayAnimation but without extra states.
        /// </summary>
        void PlayAnimation(string entity, string entityState, bool useBlend, bool needToWait);
        void PlayAnimation(ISceneObject sceneObject, string entityState, bool useBlend, bool needToWait);
        void PlayFadeOutAnimation(SceneActor actor);
        void PlayVfx(string vfxId, string helperId);
        void PlayVfxFixed(string vfxId, string helperId);
        void PrepareMultitargetHelper(string assetId, string helperId);
        void ProcessFeedbacks(IEnumerable<BaseEffectOutcome> outcomes);
        void RemoveAllStatusBars();
        void RemoveBossAndSpecialBuffFeedbacks(ISceneObject sceneObject);
        void RemovePersonalityBuff(string characterId, ISkill providerSkill);
        void RemoveStatusBar(ISceneObject sceneObject);
        void ResetFeedbackSystem();
        void ResetView();
        void RunSkill(RunSkillData runSkillData);
        void SelectAttacker(PrankCharacter attacker, IList<PrankCharacter> validTargets);
        /// <summary>
        /// Selects one defender, with flags for nemesis and for instant selection.
        /// </summary>
        void SelectDefender(PrankCharacter defender, bool isNemesis, bool isInstant);
        void SetCamera(string cameraIdentifier);
        void SetDefaultAnim(string identifier, string defaultState);
        void SetPrankAttacker(string attackerIdentifier);
        void SetPrankDefenders(IList<string> defenderIdentifiers);
        /// <summary>
        /// Reactions come either from effect outcomes or from a ready map of string identifier to
        /// Hit, Miss or Critical, matching IReactionManager.
        /// </summary>
        void SetReactions(IEnumerable<BaseEffectOutcome> outcomes);
        void SetReactions(Dictionary<string, ESkillReaction> reactions);
        void SetRegion(RegionData regionData);
        void SetStage(EStage stage);
        /// <summary>
        /// Marks the view busy for a set duration instead of for the length of an animation.
        /// </summary>
        void SetTimedBusyState(float duration);
        void ShowAttackerSkills();
        void ShowAvatars();
        void ShowEndMatch(BattleInstance endedBattleInstance, int stars);
        void ShowStatusBar(string sceneObjectId, bool visibility, int currentHealth, int maxHealth);
        /// <summary>
        /// Stealth selection takes the current and stealth defender ids. Taunt selection takes the
        /// current id, an invalid id and a list of taunting defender ids.
        /// </summary>
        void StealthDefenderSelection(string currentDefenderId, string stealthDefenderId);
        void TauntDefenderSelection(string currentDefenderId, string invalidDefenderId, IList<string> tauntDefenderIds);
        /// <summary>
        /// Animates an action timer from one value to another over the given duration.
        /// PingCharacterActionTimer, by contrast, takes only the object id.
        /// </summary>
        void UpdateCharacterActionTimer(string sceneObjectId, float fromValue, float toValue, float animationDuration);
    }
}
