namespace Branevia.Pepe.Business.UI
{
    /// <summary>
    /// Layers that the screens close by their role.
    /// </summary>
    public static class UILayers
    {
        /// <summary>The popups over a screen (the video ads' popup).</summary>
        public const int Popup = UILayerConstants.LAYER_ONE;

        /// <summary>
        /// The dim over a screen while its own request runs (the alliance's creation): a layer of
        /// its own, so closing it leaves the popups, such as the error that the request raised.
        /// </summary>
        public const int ModalDim = 4;
    }
}
