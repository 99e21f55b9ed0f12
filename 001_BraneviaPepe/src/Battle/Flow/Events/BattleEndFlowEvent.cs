/*
 * Holds the finished battle and a star count that starts at zero.
 */
namespace Branevia.Pepe.Battle.Flow.Events
{
    public class BattleEndFlowEvent : BasePrankFlowEvent
    {
        public BattleInstance EndedBattleInstance;
        public int Stars = 0;
    }
}
