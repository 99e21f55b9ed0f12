/*
 * Serializable list of color targets a badge binding can drive. They range from text and font
 * effect colors to image and mesh material color properties, outlines and shadows.
 */
using System;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
    [Serializable]
    public enum BadgeBindingType
    {
        TextComponentColor,
        FontFXBevelShadowColor,
        FontFXHighlightColor,
        ImageMaterialColor1Property,
        ImageMaterialColor2Property,
        OutlineColor,
        SetMeshMaterialsColor1Property,
        SetMeshMaterialsColor2Property,
        ImageComponentColor,
        ShadowColor,
    }
}
