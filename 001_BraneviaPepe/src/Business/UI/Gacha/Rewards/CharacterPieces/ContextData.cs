/*
 * Progress context: a target quality and three ticket counts for the maximum, the target and the
 * current value.
 */
namespace Branevia.Pepe.Business.UI.Gacha.Rewards.CharacterPieces
{
    public struct ContextData
    {
        public int TargetQuality;
        public int TicketsMax;
        public int TicketsTarget;
        public int TicketsCurrent;
    }
}
