/*
 * Binds one skill model's skill to the view. SetData ignores data that is not a
 * CharacterSkillModel and keeps the previous model. The details action forwards to the stored
 * model's ShowDetails and does nothing until valid data has arrived.
 */
using Branevia.Pepe.Battle.Skills;
using Branevia.Pepe.Business.UI.CharacterStats.Model;
using Branevia.Pepe.Common.MVVM;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Business.UI.CharacterStats
{
    public class PersonalitySkillViewModel : ViewModel
    {
        public PropertyBinding<ISkill> Skill;
        private CharacterSkillModel _skillModel;

        public override void SetData (object data)
        {
            var skillModel = data as CharacterSkillModel;
            if (skillModel == null)
                return;
            _skillModel = skillModel;
            Skill.Value = skillModel.Skill;
        }

        public void ShowPersonalitySkillDetails ()
        {
            if (_skillModel == null)
                return;
            _skillModel.ShowDetails();
        }
    }
}
