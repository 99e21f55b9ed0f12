namespace Branevia.Pepe.Common.MVVM
{
    /// <summary>
    /// Raised once at the end of a frame in which a bundle graphic binding that asks for it has set
    /// its loaded asset.
    /// </summary>
    public class BundleAssetSetMessage
    {
    }
}
