/*
 * Queues the hand-off of a newly received crate. At the home screen it registers the crate with
 * the crate facade and opens the crates popup.
 */
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.Queue.Commands;
using Branevia.Pepe.Core.PepePlatform.Services.Queue.Constraints;
using Branevia.UI.Base;
using Frictionless;

namespace Branevia.Pepe.Core.PepePlatform.Services.Queue
{
    public class CrateAssignmentQueueCommand : BaseQueueCommand
    {
	    private readonly PlayerItemCrate _crate;

	    public CrateAssignmentQueueCommand(PlayerItemCrate crate)
	    :base(EQueuePriority.CrateAssignment, false)
        {
	        this._crate = crate;

	        AddConstraint(new AtHomeScreenStateConstraint());
        }

	    public override bool IsValid()
	    {
		    // Validity rests only on the crate existing and still being unassigned, and the base
		    // check is not consulted. A null crate, or one assigned before its turn, gets the
		    // command dropped from the queue.
		    return this._crate != null && this._crate.State == ECrateState.Unassigned;
	    }

	    public override void Execute()
        {
	        ServiceFactory.Instance.Resolve<CrateFacade>().RegisterNewCrate(this._crate);
	        UIManager.Instance.ChangeState("CRATES_POPUP");
        }
    }
}
