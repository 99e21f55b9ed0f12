namespace Branevia.Pepe.Business.Gameplay.NewPrank.Messages
{
    /// <summary>
    /// Marks a message about the battle scene itself, such as a stage change.
    /// </summary>
    public interface IBattleMessage
    {
    }
}
