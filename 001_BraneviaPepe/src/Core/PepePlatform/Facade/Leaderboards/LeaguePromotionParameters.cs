/*
 * Immutable holder of the four league indices the promotion rules compare: the current and max
 * league from the previous (local) state and from the current (remote) state of a promotion check.
 */
namespace Branevia.Pepe.Core.PepePlatform.Facade.Leaderboards
{
    public class LeaguePromotionParameters
    {
        public LeaguePromotionParameters(int localCurrentLeague, int localMaxLeague, int remoteCurrentLeague, int remoteMaxLeague)
        {
            LocalCurrentLeague = localCurrentLeague;
            LocalMaxLeague = localMaxLeague;
            RemoteCurrentLeague = remoteCurrentLeague;
            RemoteMaxLeague = remoteMaxLeague;
        }

        /// <summary>
        /// Indices are positions in the league list passed to the promotion manager.
        /// </summary>
        public int LocalCurrentLeague
        {
            get; private set;
        }

        public int LocalMaxLeague
        {
            get; private set;
        }

        public int RemoteCurrentLeague
        {
            get; private set;
        }

        public int RemoteMaxLeague
        {
            get; private set;
        }
    }
}
