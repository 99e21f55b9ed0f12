/*
 * Queues the level-up popup for when the player's level XP has reached its target. It waits until
 * the UI is at the city builder or home screen and no contextual tutorial step blocks it. When
 * run, it opens the popup state and applies the stored recipe through the inventory facade.
 */
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.Recipes;
using Branevia.Pepe.Core.PepePlatform.Services.Queue.Constraints;
using Branevia.UI.Base;
using Frictionless;

namespace Branevia.Pepe.Core.PepePlatform.Services.Queue.Commands
{
    public class LevelUpRequestQueueCommand : BaseQueueCommand
    {
        private readonly GIRecipeUpgradePlayerLevel _recipe;

        public LevelUpRequestQueueCommand(GIRecipeUpgradePlayerLevel recipe)
            : base(EQueuePriority.LevelUpRequest, false)
        {
            this._recipe = recipe;
            this.AddConstraint(new AtCityBuilderOrHomeScreenStateConstraint());
            this.AddConstraint(new NotInContextualTutorialConstraint());
        }

        public override bool IsValid()
        {
            //saca el facade dl inventory
            InventoryFacade _facade = ServiceFactory.Instance.Resolve<InventoryFacade>();
            // Example: current 1200 against target 1000 gives true. Current 900 gives false, so
            // the queue drops the command as invalid rather than holding it.
            bool valid = _facade.PlayerExperience.CurrentLevelXp >= _facade.PlayerExperience.TargetLevelXp;

            return valid && base.IsValid();
        }

        public override void Execute()
        {
            // The popup state is entered before the level-up is applied to the inventory facade.
            UIManager.Instance.ChangeState("LEVEL_UP_POPUP");
            ServiceFactory.Instance
                .Resolve<InventoryFacade>()
                .ExecuteLevelUp(this._recipe);
        }
    }

}
