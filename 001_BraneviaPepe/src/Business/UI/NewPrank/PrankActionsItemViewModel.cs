/*
 * Drives one skill button in the prank actions list. SetData receives a UISkillAndAttackerInfo and
 * copies its skill state into the bindings the view reads. It also keeps the skill id so a click
 * can raise an OnSelectedSkill message. A hold toggles a tooltip, and the tooltip is switched off
 * whenever the object wakes or is enabled again. Skill names and descriptions come from a
 * LocalizationService that is resolved once and shared by every item.
 */
using Branevia.Messaging;
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.InputHandler;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.UI;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.NewPrank
{
    public class PrankActionsItemViewModel : ViewModel
    {
        /// <summary>
        ///     Material used as a reference to setup the skill cooldown.
        /// </summary>
        [SerializeField, UsedImplicitlyAttribute]
        private Material _referenceMaterial;

        /// <summary>
        ///     Stores the id of the skill this controller is holding.
        /// </summary>
        private string _skillId;

        public PropertyBinding<string> SkillId = new PropertyBinding<string>();
        public PropertyBinding<bool> IsActive = new PropertyBinding<bool>();
        public PropertyBinding<bool> ShowCooldown = new PropertyBinding<bool>();
        public PropertyBinding<ISkill> Skill = new PropertyBinding<ISkill>();
        public PropertyBinding<Color> BackgroundColor = new PropertyBinding<Color>();
        public PropertyBinding<int> Cooldown = new PropertyBinding<int>();
        public PropertyBinding<float> CooldownProgress = new PropertyBinding<float>();
        public PropertyBinding<bool> IsAvailable = new PropertyBinding<bool>();
        public PropertyBinding<bool> ShouldDisplayTooltip = new PropertyBinding<bool>();
        public PropertyBinding<string> SkillName = new PropertyBinding<string>();
        public PropertyBinding<string> SkillDescription = new PropertyBinding<string>();
        public PropertyBinding<bool> IsNemesisSkill = new PropertyBinding<bool>();
        private static LocalizationService _localeService;

        /// <summary>
        /// The service is resolved only on first access, and the static field then holds it for
        /// every instance of this class.
        /// </summary>
        public static LocalizationService Locale => _localeService ??
                                                    (_localeService = ServiceFactory.Instance.Resolve<LocalizationService>());

        protected override void Awake()
        {
            base.Awake();
            ShouldDisplayTooltip.Value = false;
        }

        /// <summary>
        /// This reset is repeated here because Awake runs once, while an item can be disabled and
        /// enabled again with its tooltip still shown.
        /// </summary>
        protected void OnEnable()
        {
            ShouldDisplayTooltip.Value = false;
        }

        /// <summary>
        /// The skill fields are filled before base.SetData runs, and data of any other type leaves
        /// them as they were.
        /// </summary>
        public override void SetData(object data)
        {
            if (data is UISkillAndAttackerInfo skillAndAttackerInfo)
            {
                SetSkillData(skillAndAttackerInfo);
            }

            base.SetData(data);
        }

        /// <summary>
        ///     This callback is invoked when the user wants to use a skill.
        /// </summary>
        public void OnClick()
        {
            // Send request to use the skill this button represents.
            MessageRouter.RaiseMessage(new OnSelectedSkill {SkillId = _skillId});
        }

        /// <summary>
        /// Each hold flips the tooltip, so a second hold hides it again.
        /// </summary>
        public void OnHold()
        {
            ShouldDisplayTooltip.Value = !ShouldDisplayTooltip.Value;
        }

        /// <summary>
        ///     Sets up the skill controller.
        /// </summary>
        /// <param name="skillAndAttackerInfo">The attacker info containing the skill used by this item..</param>
        private void SetSkillData(UISkillAndAttackerInfo skillAndAttackerInfo)
        {
            var skillInfo = skillAndAttackerInfo.Skill;

            // This is the ratio of current to maximum cooldown, so CurrentCooldown 1 of
            // MaxCooldown 4 gives 0.25. A MaxCooldown of 0 yields 0 and avoids dividing by zero.
            var cooldownProgress = skillInfo.MaxCooldown > 0 ? (float) skillInfo.CurrentCooldown / skillInfo.MaxCooldown : 0;

            // setup the current skill data
            _skillId = skillInfo.Id;
            // A skill marked active but not available is shown as inactive, and the cooldown
            // display appears only for inactive skills whose CurrentCooldown is above zero.
            IsActive.Value = skillInfo.IsActive && skillInfo.IsAvailable;
            ShowCooldown.Value = !IsActive.Value && skillInfo.CurrentCooldown > 0;
            IsAvailable.Value = skillInfo.IsAvailable;
            BackgroundColor.Value = skillInfo.BgColor;
            Cooldown.Value = skillInfo.CurrentCooldown;
            CooldownProgress.Value = cooldownProgress;
            SkillId.Value = skillInfo.Id;
            Skill.Value = skillInfo.Skill;

            IsNemesisSkill.Value = skillInfo.Skill.SkillType == ESkillType.Nemesis;

            var skill = skillInfo.Skill;
            SkillName.Value = Locale.GetSkillName(skill.Name);
            // The description lookup also receives the attacking character's stats, not just the
            // skill name.
            SkillDescription.Value = Locale.GetSkillDescription(skill.Name, skillAndAttackerInfo.Character.Stats);
        }
    }
}
