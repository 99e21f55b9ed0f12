namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem
{
    /// <summary>
    /// Behaviours that a Currency can provide
    /// </summary>
    public enum CurrencyBehaviour 
    {
        SoftCurrency,
        HardCurrency,
        Trophy
    }
}
