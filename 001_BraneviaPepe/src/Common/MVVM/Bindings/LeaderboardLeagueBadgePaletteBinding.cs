/*
 * Applies a LeaderboardPaletteSO to a league badge. Each configured item takes one colour from the
 * palette's color array by index and writes it to the component its BindingType names. The title
 * ramp texture and league icon are then set on the optional FontFX and RawImage fields. Image
 * material colours go to per-Image material copies cached in a dictionary, while SetMeshMaterials
 * colours go straight to that component's Material.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.UI.Leaderboards;
using Branevia.Pepe.Common.MVVM.Attributes;
using Branevia.Pepe.FontFX.Scripts;
using Branevia.Pepe.Misc;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Common.MVVM.Bindings{
    /// <summary>
    /// One badge target. Only the component that BindingType uses needs to be assigned; the others
    /// may stay empty.
    /// </summary>
    [Serializable] public class LeaderboardPaletteBadgeBindedItem{
        public Image ImageComponent;
        public SetMeshMaterials SetMeshMaterialsComponent;
        public Text TextComponent;
        public FontFX.Scripts.FontFX FontFXComponent;
        public BadgeBindingType BindingType;
        /// <summary>
        /// Unsigned, so only the upper bound is checked. An index at or past the palette length
        /// gives magenta, for example 5 on a four-colour palette.
        /// </summary>
        public uint ColorIndex;
        public Outline OutlineComponent;
        public UnityEngine.UI.Shadow ShadowComponent;
    }

    [BindingTypes(typeof(LeaderboardPaletteSO))]
    public class LeaderboardLeagueBadgePaletteBinding : Binding{
        public FontFX.Scripts.FontFX LeagueTitleFontFx;
        public FontFX.Scripts.FontFX NumberTitleFontFx;
        public RawImage LeagueIcon;
        public LeaderboardPaletteBadgeBindedItem[] Bindings;

        /// <summary>
        /// Maps each Image to the material copy made for it, so repeated SetValue calls reuse one
        /// copy instead of making a new material each time.
        /// </summary>
        private readonly Dictionary<Image, Material> _instancedMaterials = new Dictionary<Image, Material>();

        /// <summary>
        /// A new copy is made when the Image has none yet, or when its material was replaced after
        /// the last copy, so a material assigned elsewhere is copied before it is tinted. The copy
        /// is assigned back to the Image and remembered.
        /// </summary>
        private Material GetInstancedMaterial(Image image){
            Material instanced;
            if (!_instancedMaterials.TryGetValue(image, out instanced) || image.material != instanced){
                instanced = new Material(image.material);
                image.material = instanced;
                _instancedMaterials[image] = instanced;
            }
            return instanced;
        }

        protected override void SetValue(object val){
            var data = val as LeaderboardPaletteSO;
            if (data == null){
                return;
            }

            for (int i = 0; i < Bindings.Length; i++){
                LeaderboardPaletteBadgeBindedItem binding = Bindings[i];
                Color color = binding.ColorIndex < data.color.Length ? data.color[binding.ColorIndex] : Color.magenta;
                switch (binding.BindingType){
                    case BadgeBindingType.TextComponentColor:
                    {
                        binding.TextComponent.color = color;
                        break;
                    }

                    case BadgeBindingType.FontFXBevelShadowColor:
                    {
                        binding.FontFXComponent.BevelShadowColor = color;
                        break;
                    }

                    case BadgeBindingType.FontFXHighlightColor:
                    {
                        binding.FontFXComponent.BevelHighlightColor = color;
                        break;
                    }

                    case BadgeBindingType.ImageMaterialColor1Property:
                    {
                        // The colour is set on a per-Image copy of the material, so other
                        // Images that use the original material are not affected.
                        GetInstancedMaterial(binding.ImageComponent).SetColor("_Color1", color);
                        break;
                    }

                    case BadgeBindingType.ImageMaterialColor2Property:
                    {
                        GetInstancedMaterial(binding.ImageComponent).SetColor("_Color2", color);
                        break;
                    }

                    case BadgeBindingType.OutlineColor:
                    {
                        binding.OutlineComponent.effectColor = color;
                        break;
                    }

                    case BadgeBindingType.SetMeshMaterialsColor1Property:
                    {
                        // Unlike the Image cases, no copy is made here; the colour goes to
                        // whatever Material the component returns.
                        binding.SetMeshMaterialsComponent.Material.SetColor("_Color1", color);
                        break;
                    }

                    case BadgeBindingType.SetMeshMaterialsColor2Property:
                    {
                        binding.SetMeshMaterialsComponent.Material.SetColor("_Color2", color);
                        break;
                    }

                    case BadgeBindingType.ImageComponentColor:
                    {
                        binding.ImageComponent.color = color;
                        break;
                    }
                    
                    case BadgeBindingType.ShadowColor:{
                        binding.ShadowComponent.effectColor = color;
                        break;
                    }
                    
                    default:
                        // A BindingType without a case throws, which also skips the later items
                        // and the texture and icon updates below.
                        throw new ArgumentOutOfRangeException();
                }
            }
            
            // Both title FontFX components share the palette's ramp texture. Each optional target
            // is skipped when it is unassigned.
            if (LeagueTitleFontFx != null){
                LeagueTitleFontFx.TextureToUse = data.TitleRampTexture;
            }
            if (NumberTitleFontFx != null){
                NumberTitleFontFx.TextureToUse = data.TitleRampTexture;
            }
            if (LeagueIcon != null){
                LeagueIcon.texture = data.LeagueIcon;
            }
        }
    }
}
