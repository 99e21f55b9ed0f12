/*
 * Names the RectTransform property to act on: anchors, size delta or local scale.
 */
namespace Branevia.Pepe.Common.MVVM.Bindings
{
    public enum ERectTransformProperty
    {
        AnchorMin,
        AnchorMax,
        SizeDelta,
        LocalScale
    }
}
