namespace Branevia.Pepe.Business.UI.Alliance.Messages
{
    /// <summary>
    /// Asks the recommended teams screen to fetch the recommended teams again.
    /// </summary>
    public class GetRecommendendAlliancesMessage
    {
    }
}
