/*
 * Queues opening the manual-claim screen for one character, found by its character piece item ID.
 * It runs only from the city builder or home screen, outside a contextual tutorial, and while
 * manual claim is enabled.
 */
using Branevia.Pepe.Business.UI;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.UI.CharacterManualClaim;
using Branevia.Pepe.Core.PepePlatform.Services.Queue.Constraints;
using Branevia.UI.Base;
using Frictionless;

namespace Branevia.Pepe.Core.PepePlatform.Services.Queue.Commands
{
    public class CharacterManualClaimQueueCommand : ChangeStateQueueComand
    {
        private readonly string _characterItemId;
        private readonly CharacterFacade _characterFacade;

        private Pepe.Business.Gameplay.IntegrationFacade.Data.CharacterDataInfo _characterDataInfo;

        public CharacterManualClaimQueueCommand(string characterItemId) :
            base(UIStates.MANUAL_CLAIM, EQueuePriority.ManualClaim)
        {
            _characterItemId = characterItemId;
            _characterFacade = ServiceFactory.Instance.Resolve<CharacterFacade>();
            AddConstraint(new AtCityBuilderOrHomeScreenStateConstraint());
            AddConstraint(new NotInContextualTutorialConstraint());
            AddConstraint(new ManualClaimEnabledConstraint());
        }

        public override bool IsValid()
        {
            // The character is looked up here and kept for Execute, so IsValid must run before
            // Execute; the command is valid only while that character can be unlocked.
            _characterDataInfo = _characterFacade.GetCharacterByCharPieceId(_characterItemId);

            return base.IsValid() && _characterDataInfo.CanUnlock;
        }

        public override void Execute()
        {
            // The screen's data message is raised before the state change.
            MessageRouter.RaiseMessage(new ManualClaimUpdateMessage() {Character = _characterDataInfo});
            base.Execute();
        }
    }
}
