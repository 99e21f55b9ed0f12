namespace Branevia.Pepe.Common.MVVM.Bindings
{
    /// <summary>
    /// Possible objects where to apply this binding.
    /// </summary>
    public enum ColorComponentType
    {
        SetMeshMaterialsColor,
        ParticleSystemStartColor,
        ImageColor,
        TextColor,
        FontFxBavelShadowColor,
        FontFxBavelHighlightColor,
        FontFxGradientStartColor,
        FontFxGradientEndColor
    }
}
