/*
 * Fills the level-up screen from the first potion game item found: its experience value, and the
 * quantity the player owns, which is 0 when the inventory has no entry for it. UpgradeLevel raises
 * OnCharacterXpPotUsed for that same first potion, so it depends on OnShow having filled _xpPots.
 */
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.UI.UIMessages;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;

namespace Branevia.Pepe.Business.UI.CharacterLevelUp
{
    public class CharacterLevelUpViewModel : ViewModel
    {
		private GIPotion[] _xpPots;

        public PropertyBinding<bool> ActivateList;
        public PropertyBinding<string> Requirement2Text;
        public PropertyBinding<string> Requirement2Number;
        public PropertyBinding<bool> Requirement2Interactable;

        public override void OnShow()
        {
            base.OnShow();
            _xpPots = Frictionless.ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemsByType<GIPotion>().ToArray();
            if (_xpPots.Any())
            {
                PlayerItem playerItem = Frictionless.ServiceFactory.Instance.Resolve<InventoryFacade>().GetItem(_xpPots.First().Id);
                Requirement2Number.Value = _xpPots[0].ExperiencePoints.ToString();
                Requirement2Text.Value = (playerItem != null ? playerItem.Quantity : 0).ToString();
            }
        }

        public void UpgradeLevel()
        {
            // _xpPots[0] is the potion whose values OnShow displayed.
            MessageRouter.RaiseMessage(new OnCharacterXpPotUsed() {XpPotId = _xpPots[0].Id});
        }
    }
}
