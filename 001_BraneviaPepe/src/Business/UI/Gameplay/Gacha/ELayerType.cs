namespace Branevia.Pepe.Business.UI.Gameplay.Gacha
{
    /// <summary>
    /// The UI layers the info popups use, by number.
    /// </summary>
    public enum ELayerType
    {
        InfoPopup = UILayerConstants.GENERIC_INFO_POPUP_LAYER
    }
}
