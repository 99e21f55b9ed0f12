/*
 * Fills the skill description popup from the skill selected elsewhere. A SkillSelectedMessage
 * handler stores the skill record, and OnShow later reads it to set up bindings, append a
 * localized cooldown to the type text, flag personality skills and publish the upgrade list. The
 * listener lives from Awake to OnDestroy, so a selection made while the popup is hidden is still
 * used by its next OnShow.
 */
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Business.UI.CharacterStats;
using Branevia.Pepe.Business.UI.CharacterStats.Model;
using Branevia.Pepe.Business.UI.UIMessages;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.CharacterStatus
{
    public class SkillsDescriptionPopupViewModel : CharacterStatsSkillsItemViewModel
    {
        /// <summary>
        /// Localization key whose text is used as a format string, with the cooldown passed as its
        /// only argument.
        /// </summary>
        private const string _skillCooldown = "skill_cooldown";

        public PropertyBinding<List<UpgradeSkill>> UpgradeSkills;

        public PropertyBinding<bool> IsFriendshipSkill;

        public PropertyBinding<bool> IsRivalrySkill;

        public PropertyBinding<bool> IsPersonalitySkill;

        protected override void Awake()
        {
            base.Awake();
            MessageRouter.AddListener<SkillSelectedMessage>(OnSkillSelected);
        }

        public void OnDestroy()
        {
            MessageRouter.RemoveListener<SkillSelectedMessage>(OnSkillSelected);
        }

        public override void OnShow()
        {
            base.OnShow();
            // With no selection yet, nothing is updated, including the upgrade list.
            if (_skillData == null) {
                return;
            }

            if (_skillData.Skill == null) {
                Debug.LogError("[SkillsDescriptionPopupViewModel] _skillData.Skill should not be null!");
            } else {
                SetupBindings();

                // Update skill type with skill cooldown (only for active skills).
                if (_skillData.Skill.Cooldown > 0) {
                    var localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();
                    var skillCooldown = localizationService.Localize(_skillCooldown);
                    // Example: a localized format of "Cooldown: {0}" with Cooldown 3 appends "
                    // Cooldown: 3" to the existing type text.
                    SkillType.Value += $" {string.Format(skillCooldown, _skillData.Skill.Cooldown)}";
                }

                // Update personality settings
                IsFriendshipSkill.Value = _skillData.Skill.SkillType == ESkillType.Friendship;
                // Nemesis and Rivalry both count as rivalry, so IsPersonalitySkill is true for any
                // of the three types.
                IsRivalrySkill.Value = _skillData.Skill.SkillType == ESkillType.Nemesis || _skillData.Skill.SkillType == ESkillType.Rivalry;
                IsPersonalitySkill.Value = IsFriendshipSkill.Value || IsRivalrySkill.Value;
            }

            // Runs even when Skill is null, so the upgrade list still follows the selected record
            // after the logged error.
            UpgradeSkills.Value = _skillData.UpgradeSkills;
        }

        private void OnSkillSelected(SkillSelectedMessage message)
        {
            _skillData = message.Skill;
        }
    }
}
