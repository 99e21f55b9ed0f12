/*
 * Display model for one skill. The constructor resolves the HUD icon setup, the localized name, a
 * description that uses the character's attributes, and the type text. A null skill leaves these
 * unset and makes IsValid false. BackgroundColor greys out locked skills, and ShowDetails
 * publishes the selection and then opens the description state. The UpgradeSkills list starts
 * empty.
 */
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Gameplay.NewPrank.Setup;
using Branevia.Pepe.Business.UI.UIMessages;
using Branevia.Pepe.Common.Localization;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.CharacterStats.Model
{
    public struct UpgradeSkill
    {
        public string UpgradeDescription { get; set; }
        public bool IsUnlocked { get; set; }
    }
    
    public class CharacterSkillModel
    {
        private readonly IconSetupData _iconData;

        public readonly ISkill Skill;
        public string Name;
        public string Description;
        public bool IsUnlocked;

        public CharacterSkillModel(ISkill skill, CharacterAttributeData charAttribute, LocalizationService localizationService, bool isBasicAttack = false)
        {
            Skill = skill;
            // Returning early leaves the icon data, name, description, type text and UpgradeSkills
            // at their defaults.
            if (Skill == null)
                return;
            IsBasicAttack = isBasicAttack;
            UpgradeSkills = new List<UpgradeSkill>();
            _iconData = SkillIconSetup.GetSkillIconSetup(ESkillIconSetupType.HudButtons).GetIconSetup(Skill.Icon);
            Name = localizationService.GetSkillName(skill.Name);
            Description = localizationService.GetSkillDescription(skill.Name, charAttribute);
            SkillType = localizationService.GetSkillTypeDescription(skill.SkillType, isBasicAttack);
        }
        
        public bool IsValid { get { return Skill != null; } }

        public string Id { get { return Skill != null ? Skill.Id : string.Empty; } }

        public List<UpgradeSkill> UpgradeSkills { get; set; }

        public string SkillType { get; private set; }

        public bool IsActiveSkill { get { return Skill != null && Skill.SkillType == ESkillType.Active; } }

        public bool IsBasicAttack { get; private set; }

        public Color BackgroundColor
        {
            get
            {
                if (IsUnlocked)
                    return _iconData.BgColor;
                
                var c = _iconData.BgColor;
                const float oneThird = 0.3f;
                const float oneSeventh = 0.11f;
                // The weights add up to 0.71, so the grey is darker than the source colour.
                // Example: white (1, 1, 1) becomes 0.71 grey.
                var lerp = oneThird * c.r + oneThird * c.g + oneSeventh * c.b;
                return new Color(lerp, lerp, lerp);
            }
        }

        public void ShowDetails()
        {
            // Listeners receive this model before the UI state switches.
            MessageRouter.RaiseMessage(new SkillSelectedMessage
            {
                Skill = this
            });
            Branevia.UI.Base.UIManager.Instance.ChangeState("SKILL_DESCRIPTION_POPUP");

        }
    }
    
    public class SkillUpdateMessage
    {
        
    }
}
