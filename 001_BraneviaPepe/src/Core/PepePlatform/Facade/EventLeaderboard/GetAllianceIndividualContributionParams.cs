namespace Branevia.Pepe.Core.PepePlatform.Facade.EventLeaderboard
{
    /// <summary>
    /// What to ask for the scores the members of a team made in a team event: the team, the event
    /// instance, how many members, and whether to ask the server again for a list already held.
    /// </summary>
    public class GetAllianceIndividualContributionParams
    {
        public readonly string AllianceId;
        public readonly string InstanceId;
        public readonly int Count;
        public readonly bool ForceRefresh;

        public GetAllianceIndividualContributionParams(string allianceId, string instanceId, int count, bool forceRefresh)
        {
            AllianceId = allianceId;
            InstanceId = instanceId;
            Count = count;
            ForceRefresh = forceRefresh;
        }
    }
}
