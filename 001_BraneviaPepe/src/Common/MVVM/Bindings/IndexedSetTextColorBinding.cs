/*
 * Sets this Text's colour to entry ColorIndex of the Colors array of an EvoMaterialInfo looked up
 * by the raw bound value.
 */
using Branevia.Pepe.Common.MVVM.Bindings.CommonData;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
    [RequireComponent(typeof(Text))]
    public class IndexedSetTextColorBinding : Binding
    {
        public int ColorIndex;
        
        public EvoMaterialInfoDataSource IndexedSource;
        
        private Text _text;
        
        protected override void SetValue(object val)
        {
            EvoMaterialInfo data = IndexedSource.GetData(val);
            if(_text == null)
            {
                _text = GetComponent<Text>();
            }
            
            if (data != null)
            {
                // A ColorIndex past the end of Colors logs an error and leaves the colour
                // unchanged. The Text is fetched once and cached.
                if (data.Colors.Length > ColorIndex)
                {
                    _text.color = data.Colors[ColorIndex];
                }
                else
                {
                    Debug.LogError("Error in color configuration. " + IndexedSource.name + " does not have color " + ColorIndex);
                }
            }
        }
    }
}
