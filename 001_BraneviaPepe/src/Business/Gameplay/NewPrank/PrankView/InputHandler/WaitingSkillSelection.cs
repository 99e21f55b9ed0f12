namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.InputHandler
{
    /// <summary>
    /// Raised when the input handler starts waiting for the player to pick a skill.
    /// </summary>
    public struct WaitingSkillSelection
    {
    }
}
