/*
 * Holds the data for a quick-play battle: the attacking character ids and a target built from the
 * server's quick-play target response.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.MatchMaking.V1
{
    using Branevia.Pepe.Core.PepePlatform.Model;
    using global::Pepe.Client.Services.Transport.Battle;
    using global::Pepe.Client.Services.Transport.Battle.Quickplay;
    using System.Collections.Generic;

    public class QuickPlayBattleInfo
    {
        public List<string> AttackerCharacterIds;
        public QuickPlayTarget QuickPlayTarget;
    }

    public class QuickPlayTarget
    {
        public Branevia.Pepe.Core.PepePlatform.Model.MatchmakingEntry Target;

        /// <summary>
        /// Keeps only the response's Target, converted into a model MatchmakingEntry.
        /// </summary>
        public QuickPlayTarget(TGetQuickPlayTargetResponse quickPlayTarget)
        {
            this.Target = new Branevia.Pepe.Core.PepePlatform.Model.MatchmakingEntry(quickPlayTarget.Target);
        }
    }
}
