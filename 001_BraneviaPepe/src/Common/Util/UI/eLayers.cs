namespace Branevia.Pepe.Common.Util.UI
{
    /// <summary>
    /// UI layer numbers (see UILayerConstants).
    /// </summary>
    public enum eLayers
    {
        DEFAULT = 0,
        POPUP = 1,
    }
}
