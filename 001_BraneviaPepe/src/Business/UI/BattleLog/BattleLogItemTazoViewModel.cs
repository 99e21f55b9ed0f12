/*
 * Binds one character from a battle log snapshot. SetData stores the PlayerCharacterSnapshot;
 * OnShow resolves the game item and character facades on first use, then copies level, evolution
 * and quality and looks up the character item and its tazo index. Nothing is bound when no
 * snapshot has been set.
 */
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.UI.BattleLog.Model;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM.Bindings;
using Branevia.Pepe.Common.MVVM.Bindings.CommonData;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.UI.Base;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Business.UI.BattleLog
{
    public class BattleLogItemTazoViewModel : ViewModel
    {
        #region Fields

        private PlayerCharacterSnapshot _characterSnapshot;

        private GameItemFacade _gameItemFacade;

        #region Bindings
        public PropertyBinding<int> Level;
        public PropertyBinding<int> EvoLevel;
        public PropertyBinding<Indexed2DValue> TazoIndex;
        public PropertyBinding<int> QualityIndex;
        public PropertyBinding<GICharacter> Character;
        #endregion
        #endregion
        #region Methods
        #region Lifecycle
        private CharacterFacade _characterFacade;

        #endregion

        #region Public Methods

        public override void SetData(object data)
        {
            base.SetData(data);
            // A value of any other type leaves the field null, which makes OnShow bind nothing.
            _characterSnapshot = data as PlayerCharacterSnapshot;
        }
        #endregion

        #region Private Methods

        public override void OnShow ()
        {
            // Both facades are resolved together on the first show; the check on _gameItemFacade
            // alone guards both.
            if (_gameItemFacade == null)
            {
                _gameItemFacade = ServiceFactory.Instance.Resolve<GameItemFacade>();
                _characterFacade = ServiceFactory.Instance.Resolve<CharacterFacade>();
            }
            base.OnShow();

            // Bindings keep their previous values when there is no snapshot.
            if (_characterSnapshot == null) return;
                       
            Level.Value = _characterSnapshot.Level;
            EvoLevel.Value = _characterSnapshot.Evolution;
            
            QualityIndex.Value = _characterSnapshot.Quality;
            var character = (GICharacter) _gameItemFacade.GetGameItemById(_characterSnapshot.CharacterItemId);
            Character.Value = character;
            // The tazo index comes from the character's rarity as an int and the snapshot's
            // evolution level.
            TazoIndex.Value = _characterFacade.GetTazoIndex((int) character.Rarity, _characterSnapshot.Evolution);
        }

        #endregion
        #endregion
    }
}
