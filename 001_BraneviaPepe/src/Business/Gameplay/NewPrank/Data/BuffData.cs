namespace Branevia.Pepe.Business.Gameplay.NewPrank.Data
{
    /// <summary>
    /// One buff a character holds in a prank, as its status bar and the stats tooltip show it.
    /// </summary>
    public abstract class BuffData
    {
    }
}
