namespace Branevia.Pepe.Business.UI.Alliance.Messages
{
    /// <summary>
    /// The player picked a flag for the team.
    /// </summary>
    public class AllianceFlagSourceSelectedMessage
    {
        public string FlagSourceAssetId;
    }
}
