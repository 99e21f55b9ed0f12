/*
 * Carries a character id and a tutorial marker prefix into a character button, which raises an
 * OnSelectedCharacter message with that id when selected.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.InputHandler;
using Branevia.Pepe.Common.MVVM;

namespace Branevia.Pepe.Business.UI.NewPrank
{
    public class PrankCharacterButtonData
    {
        public string CharacterId;
        public string TutorialMarkerPrefix;
    }

    public class PrankCharacterButtonItemViewModel : ViewModel
    {
        /// <summary>
        ///     Store the id of the character associated with this button.
        /// </summary>
        private string _characterId;

        public PropertyBinding<string> TutorialMarkerName = new PropertyBinding<string>();

        public void SelectCharacter()
        {
            // This sends whatever id the last matching SetData stored, or null if none has
            // arrived.
            MessageRouter.RaiseMessage(new OnSelectedCharacter {CharacterId = _characterId});
        }

        public override void SetData(object data)
        {
            // The fields change only for PrankCharacterButtonData, and other data leaves the
            // previous id and marker in place.
            base.SetData(data);

            if (data is PrankCharacterButtonData buttonData)
            {
                _characterId = buttonData.CharacterId;
                TutorialMarkerName.Value = buttonData.TutorialMarkerPrefix;
            }
        }
    }
}
