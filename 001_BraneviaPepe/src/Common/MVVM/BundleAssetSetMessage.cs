namespace Branevia.Pepe.Common.MVVM
{
    /// <summary>
    /// Raised once in a frame after bundle graphics flagged to send it have set their loaded asset.
    /// </summary>
    public class BundleAssetSetMessage
    {
    }
}
