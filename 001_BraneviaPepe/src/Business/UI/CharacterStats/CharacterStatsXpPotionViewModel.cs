/*
 * Binds one XP potion model to the view. The name and icon are set on the first SetData only,
 * while the amount and availability are refreshed on every SetData and after each allocation. A
 * potion counts as available only with unallocated stock above zero and while it is not disabled.
 */
using Branevia.Pepe.Business.UI.CharacterStats.Model;
using Branevia.Pepe.Common.MVVM;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.CharacterStats
{
    public class CharacterStatsXpPotionViewModel : ViewModel
    {
        private CharacterXpPotionModel _characterXpPotion;
        private bool _initialized;
        
        public PropertyBinding<int> AvailableAmount;
        public PropertyBinding<bool> IsAvailable;
        public PropertyBinding<string> Name;
        public PropertyBinding<Sprite> Icon;

        public override void SetData(object data)
        {
            base.SetData(data);

            _characterXpPotion = data as CharacterXpPotionModel;
            // Later SetData calls with a different potion keep the first potion's name and icon.
            if (!_initialized)
            {
                _initialized = true;
                Name.Value = _characterXpPotion.GameItem.Name;
                Icon.Value = _characterXpPotion.Icon;
            }
            UpdateData();
        }
        
        private void UpdateData()
        {
            AvailableAmount.Value = _characterXpPotion.AvailableAmount;
            IsAvailable.Value = _characterXpPotion.AvailableAmount > 0 && !_characterXpPotion.Disabled;
        }

        public void AllocateOne()
        {
            if (!IsAvailable.Value)
                return;
            _characterXpPotion.AllocateOne();
            UpdateData();
        }
    }
}
