namespace Branevia.Pepe.Core.PepePlatform.Services.Account.StateMachine
{
    /// <summary>
    /// Base enumeration with all the flyweight static events
    /// </summary>
    public enum EEvents
    {
        Unknown,
        TokenTimeout,

        Success,
        Failure,

        TryAgain,
        Timeout,
        Reset,
        Ban
    }
}
