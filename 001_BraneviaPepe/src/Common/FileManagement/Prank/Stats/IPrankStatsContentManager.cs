namespace Branevia.Pepe.Common.FileManagement.Prank.Stats
{
    /// <summary>
    /// Static content manager of the battle's character stats file.
    /// </summary>
    public interface IPrankStatsContentManager : IStaticContentManager
    {
    }
}
