/*
 * Common base for every flow event; it carries no data itself.
 */
namespace Branevia.Pepe.Battle.Flow.Events
{
    public class BasePrankFlowEvent
    {
        public BasePrankFlowEvent()
        {
        }
    }
}
