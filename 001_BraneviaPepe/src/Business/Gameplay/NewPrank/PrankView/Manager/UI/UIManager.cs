/*
 * Turns prank-battle requests keyed by string ids into calls on a UI view, first resolving each id
 * to a scene object through the scene view. Many methods only fetch that object and pass it on.
 * Selection methods also check the object's layer: attacker selection skips objects on the
 * defender layer, and defender selection accepts only those. SetAttackerSkills builds active and
 * passive skill lists with HUD icon colours, drops passives that should stay hidden and logs
 * unavailable entries before handing both lists to the view. ShowEndMatch reads the battle facade
 * from the service factory to work out the popup flags.
 */
using System.Collections.Generic;
using Branevia.DataStructures;
using Branevia.Pepe.Battle;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Battle.Skills.Enumeration;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.UI;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Scene;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components;
using Branevia.Pepe.Business.Gameplay.NewPrank.Setup;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Frictionless;
using UnityEngine;
using Branevia.Pepe.Battle.Common;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.UI
{
    public class UIManager : IUIManager
    {
        private readonly IUIView _uiView;
        private readonly ISceneView _sceneView;
        /// <summary>
        /// HUD-button icon setup, looked up once in the constructor; both skill loops in
        /// SetAttackerSkills read background colours from it by skill icon.
        /// </summary>
        private readonly SkillIconSetup _hudSkillIconSetup;

        public UIManager(IUIView uiView, ISceneView sceneView)
        {
            _hudSkillIconSetup = SkillIconSetup.GetSkillIconSetup(ESkillIconSetupType.HudButtons);

            _uiView = uiView;
            _sceneView = sceneView;
        }

        public void ShowAttackerSelection(string attackerId)
        {
            ISceneObject sceneObject = _sceneView.GetSceneObject(attackerId, true);
            // A missing object, or one on the defender layer, is ignored silently, so no attacker
            // selection is shown for it.
            if (sceneObject == null || sceneObject.GameObject.layer == PrankViewConstants.DefenderSceneLayer)
            {
                return;
            }

            IFollowerComponent followerComponent = sceneObject.GetSceneComponentOfType<IFollowerComponent>();
            // When the follower has a default helper, the helper's scene object is marked as
            // selected instead of the follower's own object.
            IHelperComponent defaultHelper = followerComponent.GetDefaultHelper();
            _uiView.SetSelectedAttacker(defaultHelper == null ? followerComponent.SceneObject : defaultHelper.SceneObject);

            _uiView.ShowAttackerSelection();
        }

        public void HideAttackerSelection()
        {
            _uiView.HideAttackerSelection();
        }

        public void ShowDefenderSelection()
        {
            _uiView.ShowDefenderSelection();
        }

        public void ChangeDefenderSelection(string defenderId, bool isNemesis, bool isInstant)
        {
            ISceneObject defenderObject = _sceneView.GetSceneObject(defenderId, true);
            // This is the reverse of the attacker check: only objects on the defender layer can
            // become the selected defender.
            if (defenderObject == null || defenderObject.GameObject.layer != PrankViewConstants.DefenderSceneLayer)
            {
                return;
            }

            _uiView.SetSelectedDefender(defenderObject, isInstant, isNemesis);
        }

        public void TauntDefenderSelection(string currentDefenderId, string invalidDefenderId, IList<string> tauntDefenderIds)
        {
            ISceneObject currentDefender = _sceneView.GetSceneObject(currentDefenderId, true);
            ISceneObject invalidDefender = _sceneView.GetSceneObject(invalidDefenderId, true);

            // The rejected target is marked invalid next to the current defender, and the Taunt
            // icon is pinged on the current defender rather than on the rejected one.
            _uiView.InvalidDefenderSelection(currentDefender, invalidDefender);
            _uiView.PingStatusEffect(currentDefender, EStatusEffectType.Taunt);
        }

        public void StealthDefenderSelection(string currentDefenderId, string stealthDefenderId)
        {
            ISceneObject currentDefender = _sceneView.GetSceneObject(currentDefenderId, true);
            ISceneObject stealthDefender = _sceneView.GetSceneObject(stealthDefenderId, true);

            _uiView.InvalidDefenderSelection(currentDefender, stealthDefender);
            // Unlike the taunt case, the Hidden icon is pinged on the rejected stealthed target,
            // not on the current defender.
            _uiView.PingStatusEffect(stealthDefender, EStatusEffectType.Hidden);
        }

        public void HideDefenderSelection()
        {
            _uiView.HideDefenderSelection();
        }

        public void PingPrankTargets(IList<string> alliedIds, IList<string> enemyIds, IList<string> nemesisIds)
        {
            // All three lists are disposed when the using blocks end, so the view should not keep
            // them after PingPrankTargets returns.
            using (PooledList<ISceneObject> alliedObjects = PooledList<ISceneObject>.Get())
            using (PooledList<ISceneObject> enemyObjects = PooledList<ISceneObject>.Get())
            using (PooledList<ISceneObject> nemesisObjects = PooledList<ISceneObject>.Get())
            {
                _sceneView.GetSceneObjects(alliedIds, true, alliedObjects);
                _sceneView.GetSceneObjects(enemyIds, true, enemyObjects);
                _sceneView.GetSceneObjects(nemesisIds, true, nemesisObjects);

                _uiView.PingPrankTargets(alliedObjects, enemyObjects, nemesisObjects);
            }
        }

        public void ShowEndMatch(BattleInstance endedBattleInstance, int stars)
        {
            var battleFacade = ServiceFactory.Instance.Resolve<BattleModeFacade>();
            // Story mode means the facade has a current stage.
            bool isStoryMode = battleFacade.CurrentStage != null;

            // With 0 stars there is no retry. With 3 stars outside story mode,
            // hasJustCompletedStage is true; with 3 stars in story mode it stays false.
            bool canRetry = stars > 0;
            bool hasJustCompletedStage = stars == 3 && !isStoryMode;

            _uiView.ShowEndMatchPopup(endedBattleInstance, stars, canRetry, hasJustCompletedStage, isStoryMode);
        }

        public void SetAttackerSkills(PrankCharacter attacker, IList<PrankCharacter> defenders)
        {
            var skillInfos = new List<UISkillInfo>();
            var passiveInfos = new List<UISkillInfo>();

            foreach (var skill in attacker.ActiveSkills)
            {
                IconSetupData iconSetUpData = _hudSkillIconSetup.GetIconSetup(skill.Icon);

                // MaxCooldown is measured against Warmup until the skill has warmed up, then
                // against Cooldown. For example, with warmup 2 and cooldown 4 the bar tops out at
                // 2 first and at 4 later. IsActive takes silence into account. IsAvailable copies
                // the raw Available flag, which the check below reads.
                skillInfos.Add(new UISkillInfo
                {
                    Skill = skill,
                    Id = skill.Id,
                    IsActive = skill.IsAvailable(attacker.IsSilenced),
                    BgColor = iconSetUpData.BgColor,
                    CurrentCooldown = skill.CurrentCooldown,
                    MaxCooldown = skill.HasWarmedUp ? skill.Cooldown : skill.Warmup,
                    Order = skill.Cooldown,
                    IsAvailable = skill.Available
                });
            }

            foreach (var skill in attacker.PassiveSkills)
            {
                // Skill types not listed here fall through to the icon lookup and are always
                // shown.
                switch (skill.SkillType)
                {
                    case ESkillType.Invisible:
                        // No invisible skills in battle.
                        continue;
                    case ESkillType.Nemesis:
                        // The card is only shown if present.
                        bool isNemesis = false;
                        // The card appears if any defender has a tag from the attacker's
                        // NemesisTags. The loop keeps going after a match, but the result does not
                        // change.
                        for (int i = 0; i < defenders.Count; i++)
                        {
                            if (defenders[i].Tags.HasAnyTag(attacker.NemesisTags))
                                isNemesis = true;
                        }
                        if (!isNemesis)
                            continue;
                        break;
                    case ESkillType.Rivalry:
                    case ESkillType.Friendship:
                        // The card is only shown if there someone.
                        var toggleSkill = skill as PrankPassiveToggleSkill;
                        if (toggleSkill != null && !toggleSkill.IsTurnedOn)
                            continue;
                        break;
                }

                IconSetupData iconSetUpData = _hudSkillIconSetup.GetIconSetup(skill.Icon);

                // Passive entries are never active and carry no cooldown values.
                passiveInfos.Add(new UISkillInfo
                {
                    Skill = skill,
                    Id = skill.Id,
                    IsActive = false,
                    BgColor = iconSetUpData.BgColor,
                    IsAvailable = skill.Available
                });
            }

            // Sanity-check
            foreach (var skillInfo in skillInfos)
            {
                // Unavailable skills are still sent to the view; this loop only logs them along
                // with the skill's exception message.
                if (!skillInfo.IsAvailable)
                    Debug.LogErrorFormat("[UIManager::SetAttackerSkills] Displaying invalid skill '{0}'\nException message:\n{1}", skillInfo.Id, skillInfo.Skill.ExceptionMessage);
            }
            foreach (var skillInfo in passiveInfos)
            {
                if (!skillInfo.IsAvailable)
                    Debug.LogErrorFormat("[UIManager::SetAttackerSkills] Displaying invalid skill '{0}'\nException message:\n{1}", skillInfo.Id, skillInfo.Skill.ExceptionMessage);
            }

            // Both lists go to the view together, so passives always replace the earlier set along
            // with the actives.
            _uiView.SetSkills(attacker, skillInfos, passiveInfos);
        }

        public void ShowAttackerSkills()
        {
            _uiView.ShowSkills();
        }

        public void HideAttackerSkills()
        {
            _uiView.HideSkills();
        }

        public void ShowAvatars()
        {
            _uiView.ShowAvatars();
        }

        public void HideAvatars()
        {
            _uiView.HideAvatars();
        }

        public void SetupAttackerAvatar(PrankCharacter attacker, bool isTurnOwner)
        {
            // The turn owner's timer bar is shown full at 100, and any other attacker shows its
            // current ActionTimer.
            float actionTimerPercentage = (isTurnOwner) ? 100 : attacker.ActionTimer;

            _uiView.SetupAttackerAvatar(attacker.GameItemId, attacker.Archetype, attacker.Level, attacker.Quality, attacker.Evolution,
                                       attacker.Stats.Health.CurrentValue, attacker.Stats.Health.BaseValue, actionTimerPercentage);
        }

        public void SetupDefenderAvatar(PrankCharacter defender)
        {
            // Defenders always show their current ActionTimer, because the turn-owner override
            // applies only to attackers.
            _uiView.SetupDefenderAvatar(defender.GameItemId, defender.Archetype, defender.Level, defender.Quality, defender.Evolution,
                                       defender.Stats.Health.CurrentValue, defender.Stats.Health.BaseValue, defender.ActionTimer);
        }

        public void AddStatusBar(string characterId, string sceneObjectId, string tutorialMarkerPrefix)
        {
            // The status bar is added for the scene object found by sceneObjectId, while
            // characterId is passed to the view unchanged.
            ISceneObject sceneObject = _sceneView.GetSceneObject(sceneObjectId, true);
            _uiView.AddStatusBar(characterId, sceneObject, tutorialMarkerPrefix);
        }

        public void RemoveStatusBar(string sceneObjectId)
        {
            ISceneObject sceneObject = _sceneView.GetSceneObject(sceneObjectId, true);
            _uiView.RemoveStatusBar(sceneObject);
        }

        public void ShowStatusBar(string sceneObjectId, bool visibility)
        {
            ISceneObject sceneObject = _sceneView.GetSceneObject(sceneObjectId, true);
            _uiView.ShowStatusBar(sceneObject, visibility);
        }

        public void UpdateActionTimerBar(string sceneObjectId, float fromValue, float toValue, float animationDuration)
        {
            ISceneObject sceneObject = _sceneView.GetSceneObject(sceneObjectId, true);
            _uiView.UpdateActionTimer(sceneObject, fromValue, toValue, animationDuration);
        }

        /// <summary>
        /// Shows or hides the bar and then sets health with no animation. For example, showing a
        /// bar at 50 of 100 jumps straight to half instead of animating.
        /// </summary>
        public void ShowStatusBar(string sceneObjectId, bool visibility, int currentHealth, int maxHealth)
        {
            // Visibility is set before health, so the health update lands on a bar that is already
            // shown or hidden.
            ShowStatusBar(sceneObjectId, visibility);
            UpdateHealthBar(sceneObjectId, currentHealth, maxHealth, false);
        }

        public void UpdateHealthBar(string sceneObjectId, int currentHealth, int maxHealth, bool animateTransition)
        {
            // Health updates go through the same id lookup as visibility, so the two overloads
            // stay consistent for one scene object.
            ISceneObject sceneObject = _sceneView.GetSceneObject(sceneObjectId, true);
            _uiView.UpdateHealth(sceneObject, currentHealth, maxHealth, animateTransition);
        }

        public void PingActionTimerBar(string sceneObjectId)
        {
            ISceneObject sceneObject = _sceneView.GetSceneObject(sceneObjectId, true);
            _uiView.PingActionTime(sceneObject);
        }

        public void AddPersonalitySkillBuff(string characterId, ISkill relatedSkill)
        {
            // Here the character id itself is used as the scene-object id for the lookup.
            _uiView.AddPersonalitySkillBuff(_sceneView.GetSceneObject(characterId, true), relatedSkill);
        }

        public void RemovePersonalitySkillBuff(string characterId, ISkill relatedSkill)
        {
            _uiView.RemovePersonalitySkillBuff(_sceneView.GetSceneObject(characterId, true), relatedSkill);
        }
    }
}
