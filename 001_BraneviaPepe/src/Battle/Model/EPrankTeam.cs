namespace Branevia.Pepe.Battle.Model
{
    /// <summary>
    /// Indicates the team of a Prank character.
    /// </summary>
    public enum EPrankTeam
    {
        /// <summary>
        /// Undefined is -1 so that the default value 0 is Team1.
        /// </summary>
        Undefined = -1,
        Team1 = 0,
        Team2
    }
}
