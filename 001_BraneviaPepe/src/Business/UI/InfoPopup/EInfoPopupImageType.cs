/*
 * Image source kinds for an info popup, with None at 0, and the four popup layouts.
 */
namespace Branevia.Pepe.Business.UI.InfoPopup
{
    public enum EInfoPopupImageType
    {
        None,
        BundleRawImage,
        Sprite,
        PngImage
    }

    public enum EInfoPopupLayout
    {
        Simple,
        Gacha,
        AllianceCrate,
        SoloStarCrate,
    }
}
