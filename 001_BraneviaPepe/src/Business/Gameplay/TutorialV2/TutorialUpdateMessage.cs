namespace Branevia.Pepe.Business.Gameplay.TutorialV2
{
    /// <summary>
    /// Raised when the player's tutorial steps have changed, so the tutorial is checked again.
    /// </summary>
    public struct TutorialUpdateMessage
    {
    }
}
