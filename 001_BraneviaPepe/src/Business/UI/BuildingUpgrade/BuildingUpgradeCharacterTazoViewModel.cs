/*
 * Shows one character slot on the building upgrade screen from a CharacterDataInfo given through
 * SetData. OnShow fills the bindings from the character's game and player items when it is
 * unlocked, and resets them to placeholder values when it is locked. OnEnable refreshes only the
 * Unlocked flag. Both do nothing until SetData has supplied a CharacterDataInfo.
 */
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM.Bindings.CommonData;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;
using JetBrains.Annotations;

namespace Branevia.Pepe.Business.UI.BuildingUpgrade
{
    public class BuildingUpgradeCharacterTazoViewModel : ViewModel
    {
        public PropertyBinding<int> QualityIndex;
        public PropertyBinding<int> Level;
        public PropertyBinding<int> EvoLevel;
        public PropertyBinding<Indexed2DValue> TazoIndex;
        public PropertyBinding<int> Rarity;
        public PropertyBinding<bool> Unlocked;
        public PropertyBinding<GICharacter> GameItem;

        private CharacterDataInfo _character;

        public BuildingUpgradeCharacterTazoViewModel() { }

        public override void SetData(object data)
        {
            // Any other type leaves _character null, so later show and enable calls skip every
            // update.
            _character = data as CharacterDataInfo;
        }

        [UsedImplicitly]
        private void OnEnable()
        {
            if (_character == null)
            {
                return;
            }
            
            Unlocked.Value = _character.Unlocked;
        }

        public override void OnShow()
        {
            base.OnShow();
            
            if (_character == null)
            {
                return;
            }
            
            GameItem.Value = _character.GameItem;
            if (_character.Unlocked)
            {
                Rarity.Value = (int) _character.GameItem.Rarity;
                // Quality is shifted down by one, so 3 becomes 2; the locked branch uses -1
                // instead.
                QualityIndex.Value = _character.PlayerItem.Quality - 1;
                Level.Value = _character.PlayerItem.Level;
                EvoLevel.Value = _character.PlayerItem.EvolutionLevel;
                // The tazo index is derived by CharacterFacade from rarity and evolution level
                // together.
                TazoIndex.Value = ServiceFactory.Instance.Resolve<CharacterFacade>().GetTazoIndex((int) _character.GameItem.Rarity, _character.PlayerItem.EvolutionLevel);
            }
            else
            {
                QualityIndex.Value = -1;
                Level.Value = 0;
                Rarity.Value = 0;
                EvoLevel.Value = 0;
                TazoIndex.Value = new Indexed2DValue(0, 0);
            }
        }
    }
}
