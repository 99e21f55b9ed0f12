namespace Branevia.Pepe.Business.Loading
{
    /// <summary>
    /// Sent when a fade out starts.
    /// </summary>
    public class LoadingScreenFadeOutStartMessage
    {
    }
}
