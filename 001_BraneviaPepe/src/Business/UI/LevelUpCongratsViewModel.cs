/*
 * Builds the congratulation text on each show from the InventoryFacade's current experience level,
 * so level 12 shows "You leveled up to 12!".
 */
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Frictionless;

namespace Branevia.Pepe.Business.UI
{
    public class LevelUpCongratsViewModel : ViewModel
    {
        public PropertyBinding<string> LevelUpText;
        
        public override void OnShow()
        {
            base.OnShow();
            var inventoryFacade = ServiceFactory.Instance.Resolve<InventoryFacade>();
            LevelUpText.Value = $"You leveled up to {inventoryFacade.PlayerExperience.Level}!";
        }
    }
}
