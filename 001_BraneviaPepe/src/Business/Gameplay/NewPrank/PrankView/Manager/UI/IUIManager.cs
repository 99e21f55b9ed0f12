/*
 * Declares the UI entry points of the prank battle view, addressed by string character and
 * scene-object ids and by the PrankCharacter and BattleInstance models. It covers attacker and
 * defender selection markers, target pings, the end-of-match screen, the attacker's skill bar,
 * avatars, per-character status bars, personality buff icons and the action timer bar. The
 * controller interfaces in MaestroUIMessages do the same kinds of work but take ISceneObject
 * references where this interface takes sceneObjectId strings.
 */
using System.Collections.Generic;
using Branevia.Pepe.Battle;
using Branevia.Pepe.Battle.Model;
using UnityEngine;
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback.Payload;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.UI
{
    public interface IUIManager
    {
        void ShowAttackerSelection(string attackerId);
        void HideAttackerSelection();

        void ChangeDefenderSelection(string defenderId, bool isNemesis, bool isInstant);
        void StealthDefenderSelection(string currentDefenderId, string stealthDefenderId);
        void TauntDefenderSelection(string currentDefenderId, string invalidDefenderId, IList<string> tauntDefenderIds);
        void ShowDefenderSelection();
        void HideDefenderSelection();

        void PingPrankTargets(IList<string> alliedIds, IList<string> defenderIds, IList<string> nemesisIds);

        void ShowEndMatch(BattleInstance endedBattleInstance, int stars);

        /// <summary>
        /// Takes the attacker and its defenders rather than ready-made skill lists, unlike
        /// IInputController.SetSkills, which takes separate prank and passive UISkillInfo
        /// sequences.
        /// </summary>
        void SetAttackerSkills(PrankCharacter attacker,
            IList<PrankCharacter> defenders);
        void ShowAttackerSkills();
        void HideAttackerSkills();
        void ShowAvatars();
        void HideAvatars();
        void SetupAttackerAvatar(PrankCharacter attacker, bool isTurnOwner);
        void SetupDefenderAvatar(PrankCharacter defender);
        
        /// <summary>
        /// characterId and sceneObjectId are separate arguments here, while RemoveStatusBar and
        /// ShowStatusBar take only the sceneObjectId.
        /// </summary>
        void AddStatusBar(string characterId, string sceneObjectId, string tutorialMarkerPrefix);
        void RemoveStatusBar(string sceneObjectId);
        void ShowStatusBar(string sceneObjectId, bool visibility);

        void AddPersonalitySkillBuff(string characterId, ISkill relatedSkill);
        void RemovePersonalitySkillBuff(string characterId, ISkill relatedSkill);

        void UpdateActionTimerBar(string sceneObjectId, float fromValue, float toValue, float animationDuration);
        
        /// <summary>
        /// This ShowStatusBar overload also passes current and max health alongside the visibility
        /// flag.
        /// </summary>
        void ShowStatusBar(string sceneObjectId, bool visibility, int currentHealth, int maxHealth);
        void PingActionTimerBar(string sceneObjectId);
    }
}
