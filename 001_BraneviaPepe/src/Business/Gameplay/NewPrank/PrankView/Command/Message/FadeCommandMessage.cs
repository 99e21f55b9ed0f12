namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Command.Message
{
    /// <summary>
    /// Asks the screen to fade: out, or in with one of the fade shapes (FadeType).
    /// </summary>
    public struct FadeCommandMessage
    {
        public bool FadeOut;
        public string FadeType;
    }
}
