namespace Branevia.Pepe.Business.Loading
{
    /// <summary>
    /// Raised when the loading screen has faded out and the game is seen.
    /// </summary>
    public class LoadingScreenFadeOutMessage
    {
    }
}
