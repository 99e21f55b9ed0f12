/*
 * Applies one color from a bound alliance flag palette to a single component on this object. A
 * serialized component type chooses the target: mesh materials, the particle start color, a UI
 * Image or Text color, or one of four FontFX colors. _colorPaletteIndex selects the palette entry,
 * and a null or destroyed palette changes nothing.
 */
using Branevia.Pepe.Business.UI.Alliance.Data.SO;
using Branevia.Pepe.Common.MVVM.Attributes;
using Branevia.Pepe.Misc;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
    [BindingTypes(typeof(AllianceFlagPaletteSO))]
    public class ColorAllianceCreatedJoinedFeedbackBinding : Binding
    {
        /// <summary>
        /// Chooses which component on this GameObject receives the color; it is fetched with
        /// GetComponent on every update, so it must be present there.
        /// </summary>
        [SerializeField]
        private ColorComponentType             _colorComponentType;
        /// <summary>
        /// Index into the palette's Colors; it must be in range for the bound palette, for example
        /// 0 to 4 for a five-color palette.
        /// </summary>
        [SerializeField]
        private int                            _colorPaletteIndex;

        protected override void SetValue(object val)
        {
            AllianceFlagPaletteSO colorPalette = val as AllianceFlagPaletteSO;

            // Unity's implicit bool conversion treats both null and destroyed palette assets as
            // false.
            if (!colorPalette)
            {
                return;
            }

            Color paletteColor = colorPalette.Colors[this._colorPaletteIndex];

            switch (_colorComponentType)
            {
                case ColorComponentType.SetMeshMaterialsColor:
                    SetMeshMaterials smm = GetComponent<SetMeshMaterials>();
                    smm.SetColor(paletteColor);
                    // Toggling enabled off and on runs the component's OnDisable and OnEnable
                    // again after the color change; the Image, Text and FontFX cases do the same.
                    smm.enabled = false;
                    smm.enabled = true;
                    break;
                case ColorComponentType.ParticleSystemStartColor:
                    ParticleSystem particle = GetComponent<ParticleSystem>();
                    // MainModule is a struct that wraps the particle system, so assigning
                    // startColor through this copy still changes the system. This case does not
                    // toggle the component.
                    ParticleSystem.MainModule main = particle.main;
                    main.startColor = paletteColor;
                    break;
                case ColorComponentType.ImageColor:
                    Image image = GetComponent<Image>();
                    image.color = paletteColor;
                    image.enabled = false;
                    image.enabled = true;
                    break;
                case ColorComponentType.TextColor:
                    Text text = GetComponent<Text>();
                    text.color = paletteColor;
                    text.enabled = false;
                    text.enabled = true;
                    break;
                // The four FontFX cases differ only in which color property is set before the
                // component is re-enabled.
                case ColorComponentType.FontFxBavelShadowColor:
                    Branevia.Pepe.FontFX.Scripts.FontFX fontFxBevShadow = GetComponent<Branevia.Pepe.FontFX.Scripts.FontFX>();
                    fontFxBevShadow.BevelShadowColor = paletteColor;
                    fontFxBevShadow.enabled = false;
                    fontFxBevShadow.enabled = true;
                    break;
                case ColorComponentType.FontFxBavelHighlightColor:
                    Branevia.Pepe.FontFX.Scripts.FontFX fontFxBevHighlight = GetComponent<Branevia.Pepe.FontFX.Scripts.FontFX>();
                    fontFxBevHighlight.BevelHighlightColor = paletteColor;
                    fontFxBevHighlight.enabled = false;
                    fontFxBevHighlight.enabled = true;
                    break;
                case ColorComponentType.FontFxGradientStartColor:
                    Branevia.Pepe.FontFX.Scripts.FontFX fontFxGradStart = GetComponent<Branevia.Pepe.FontFX.Scripts.FontFX>();
                    fontFxGradStart.GradientStartColor = paletteColor;
                    fontFxGradStart.enabled = false;
                    fontFxGradStart.enabled = true;
                    break;
                case ColorComponentType.FontFxGradientEndColor:
                    Branevia.Pepe.FontFX.Scripts.FontFX fontFxGradEnd = GetComponent<Branevia.Pepe.FontFX.Scripts.FontFX>();
                    fontFxGradEnd.GradientEndColor = paletteColor;
                    fontFxGradEnd.enabled = false;
                    fontFxGradEnd.enabled = true;
                    break;
                // An unknown enum value is logged as an error and leaves every component as it
                // was.
                default:
                    Debug.LogErrorFormat("Invalid {0} enum value: {1}", typeof(ColorComponentType).Name, this._colorComponentType);
                    break;
            }
        }
    }
}
