namespace Branevia.Pepe.Common.FileManagement.Prank.Skills
{
    /// <summary>
    /// Static content manager of the battle's skill files (one JSON file per skill in its content
    /// folder).
    /// </summary>
    public interface IPrankSkillContentManager : IStaticContentManager
    {
    }
}
