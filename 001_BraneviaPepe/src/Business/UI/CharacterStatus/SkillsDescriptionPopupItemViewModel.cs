/*
 * Shows one skill upgrade entry. SetData stores the upgrade record, and OnShow copies its
 * description and unlock flag into the bindings, so data must be set before the entry is shown.
 */
using Branevia.Pepe.Business.UI.CharacterStats.Model;
using Branevia.Pepe.Business.UI.UIMessages;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM;
using Frictionless;

namespace Branevia.Pepe.Business.UI.CharacterStatus
{
    public class SkillsDescriptionPopupItemViewModel : ViewModel
    {
        private UpgradeSkill _skillUpgradeData;

        public PropertyBinding<string> Description;

        public PropertyBinding<bool> IsUnlocked;
        
        public override void SetData(object data)
        {
            base.SetData(data);
            // Any payload that is not an UpgradeSkill, including null, falls back to the default
            // struct, so the bindings show default values instead of throwing.
            _skillUpgradeData = data as UpgradeSkill? ?? default(UpgradeSkill);
        }

        public override void OnShow()
        {
            base.OnShow();
            Description.Value = _skillUpgradeData.UpgradeDescription;
            IsUnlocked.Value = _skillUpgradeData.IsUnlocked;
        }
    }
}
