/*
 * Shows one skill entry in a list: SetData takes a CharacterSkillModel and copies its fields into
 * the bindings, and ShowDetails passes the request on to that model.
 */
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Business.UI.CharacterStats.Model;
using Branevia.Pepe.Common.MVVM;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.CharacterStats
{
    public class CharacterStatsSkillsItemViewModel : ViewModel
    {
        protected CharacterSkillModel _skillData;

        public ViewModel.PropertyBinding<ISkill> Skill;
        public ViewModel.PropertyBinding<string> Name;
        public ViewModel.PropertyBinding<string> Description;
        public ViewModel.PropertyBinding<string> SkillType;
        public ViewModel.PropertyBinding<bool> IsUnlocked;
        public ViewModel.PropertyBinding<bool> IsActiveSkill;
        public ViewModel.PropertyBinding<Color> BackgroundColor;

        public override void SetData(object data)
        {
            base.SetData(data);
            // Data of any other type becomes null here; the bindings are then left as they were
            // and ShowDetails does nothing.
            this._skillData = data as CharacterSkillModel;

            if (_skillData != null)
            {
                SetupBindings();
            }
        }

        public void ShowDetails()
        {
            if (_skillData != null)
            {
                _skillData.ShowDetails();
            }
        }

        /// <summary>
        /// Copies the values once, so later changes to the model appear only after SetData is
        /// called again.
        /// </summary>
        protected void SetupBindings()
        {
            Skill.Value = _skillData.Skill;
            Name.Value = _skillData.Name;
            Description.Value = _skillData.Description;
            SkillType.Value = _skillData.SkillType;
            IsUnlocked.Value = _skillData.IsUnlocked;
            IsActiveSkill.Value = _skillData.IsActiveSkill;
            BackgroundColor.Value = _skillData.BackgroundColor;
        }
    }
}
