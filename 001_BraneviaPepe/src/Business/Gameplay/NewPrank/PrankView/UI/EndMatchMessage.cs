/*
 * Holds an ended battle's results; PepeUIView.ShowEndMatchPopup fills one in and raises it as a
 * message.
 */
using Branevia.Pepe.Battle;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.UI
{
    public class EndMatchMessage
    {
        public BattleInstance EndedBattleInstance;

        public int Stars;

        public bool WonBattle;

        public bool WonCrate;

        public bool IsCampaignBattle;
    }
}
