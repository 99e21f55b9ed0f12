/*
 * Flushes pending feedbacks through the view manager. With an argument, it passes that argument
 * parsed as an integer index. Without one, it calls the parameterless flush.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.CommandHandler.CommandProcessors
{
    public class DamageCommandProcessor : BaseCommandProcessor
    {
        public DamageCommandProcessor(IPrankViewManager prankViewManager) 
            : base(prankViewManager)
        {
        }

        protected override void ExecuteCommand(IList<string> args)
        {
            if (args.Count > 0)
            {
                int delayedIndex;
                // A non-numeric argument fails to parse and leaves delayedIndex at 0.
                int.TryParse(args[0], out delayedIndex);
                _prankViewManager.FlushFeedbacks(delayedIndex);
            }
            else
            {
                _prankViewManager.FlushFeedbacks();
            }
        }
    }
}
