/*
 * Copies four colours from an EvoMaterialInfo, looked up by the bound value, into a FontFX
 * component's bevel shadow, bevel highlight, gradient start and gradient end colours. Each colour
 * is taken from the Colors array by its own configured index.
 */
using Branevia.Pepe.Common.MVVM.Bindings.CommonData;
using Branevia.Pepe.FontFX.Scripts;
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
    [RequireComponent(typeof(FontFX.Scripts.FontFX))]
    public class IndexedSetFontFxColorBinding : Binding
    {
        public int BevelShadowIndex;
        
        public int BevelHighlightIndex;
        
        public int GradientStartIndex;
        
        public int GradientEndIndex;
        
        public EvoMaterialInfoDataSource IndexedSource;

        private FontFX.Scripts.FontFX _fontFX;
        
        private int _maxIndex;
        
        protected override void Start()
        {
            // Only the largest of the four indices is kept, so one length check in SetValue covers
            // all of them. For example, indices 0, 1, 2 and 5 need at least six colours.
            _maxIndex = Mathf.Max(BevelHighlightIndex, BevelShadowIndex, GradientStartIndex, GradientEndIndex);
        }
        
        protected override void SetValue(object val)
        {
            EvoMaterialInfo data = IndexedSource.GetData(val);
            if(_fontFX ==  null)
            {
                // Fetched on the first SetValue and cached for later calls.
                _fontFX = GetComponent<FontFX.Scripts.FontFX>();
            }
            if (data != null)
            {
                if (data.Colors.Length > _maxIndex)
                {
                    _fontFX.BevelShadowColor = data.Colors[BevelShadowIndex];
                    _fontFX.BevelHighlightColor = data.Colors[BevelHighlightIndex];
                    _fontFX.GradientStartColor = data.Colors[GradientStartIndex];
                    _fontFX.GradientEndColor = data.Colors[GradientEndIndex];
                }
                else
                {
                    // When the array is too short, none of the four colours change.
                    Debug.LogError("Error in color configuration. " + IndexedSource.name + " does not have color " + _maxIndex);
                }
            }
        }
    }
}
