/*
 * Copies a character player item's quality, level, experience and evolution level into bindings.
 * SetData expects a PlayerItemCharacter payload and calls base.SetData before it copies each
 * value.
 */
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Common.MVVM;

namespace Branevia.Pepe.Business.UI.Character
{
    public class CharacterPlayerItemViewModel : ViewModel
    {
        public PropertyBinding<int> Quality;
        public PropertyBinding<int> Level;
        public PropertyBinding<int> CurrentLevelExperience;
        public PropertyBinding<int> TotalExperience;
        public PropertyBinding<int> EvolutionLevel;

        private PlayerItemCharacter _characterPlayerItem;
        
        public override void SetData(object data)
        {
            base.SetData(data);
            _characterPlayerItem = data as PlayerItemCharacter;
            
            Quality.Value = _characterPlayerItem.Quality;
            Level.Value = _characterPlayerItem.Level;
            CurrentLevelExperience.Value = _characterPlayerItem.CurrentLevelExperience;
            TotalExperience.Value = _characterPlayerItem.TotalExperience;
            EvolutionLevel.Value = _characterPlayerItem.EvolutionLevel;
        }
    }
}
