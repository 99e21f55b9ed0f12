/*
 * Fills a mission reward icon: SetData reads a MissionRewardItem, looks its game item up through
 * GameItemFacade, publishes it in GameItem and copies the reward's character and special-drop
 * flags.
 */
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.CharacterMission
{
    public class SmallIconViewModel : ViewModel
    {
        #region PropertyBindings

        public PropertyBinding<GIModel> GameItem;
        public PropertyBinding<bool> IsCharacter;
        public PropertyBinding<bool> IsSpecialDrop;

        public PropertyBinding<GICharacter> CharacterGameItem;
        
        [SerializeField, UsedImplicitly] private bool _smallIcon;
        #endregion PropertyBindings

        #region Overrides

        public override void SetData(object data)
        {
            base.SetData(data);
            var missionRewardItem = data as MissionRewardItem;
            
            var gameItemFacade = ServiceFactory.Instance.Resolve<GameItemFacade>();
            var gameItem = gameItemFacade.GetGameItemById(missionRewardItem.GameItemId);
            GameItem.Value = gameItem;
            // For a character piece, the character it belongs to is looked up by CharacterId; for
            // any other item CharacterGameItem is cleared, so no value from an earlier SetData
            // call remains.
            if (gameItem is GICharacterPiece piece)
            {
                CharacterGameItem.Value = gameItemFacade.GetGameItemById(piece.CharacterId) as GICharacter;
            }
            else
            {
                CharacterGameItem.Value = null;
            }
            IsCharacter.Value = missionRewardItem.IsCharacter;
            IsSpecialDrop.Value = missionRewardItem.IsSpecial;
        }

        #endregion Overrides
    }
}
