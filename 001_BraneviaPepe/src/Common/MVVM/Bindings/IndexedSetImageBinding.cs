/*
 * Shows the sprite, material and colour of an EvoMaterialInfo on this Image, looked up from
 * IndexedSource by the bound value.
 */
using Branevia.Pepe.Common.MVVM.Bindings.CommonData;
using Branevia.Pepe.Misc;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
    [RequireComponent(typeof(Image))]
    public class IndexedSetImageBinding : Binding
    {
        public EvoMaterialInfoDataSource IndexedSource;

        private Image _image;
        
        protected override void Awake()
        {
            _image = GetComponent<Image>();
            base.Awake();
        }
        
        protected override void SetValue(object val)
        {
            // The check against false also stops on a missing or destroyed Image, since Unity
            // objects compare to false then.
            if(_image == false || val == null)
            {
                return;
            }
            
            // A plain int n becomes the pair (0, n) and an Indexed2DValue is used as given. Any
            // other type leaves this freshly constructed value as the lookup key.
            Indexed2DValue indexed = new Indexed2DValue();
            if (val is int)
            {
                indexed.X = 0;
                indexed.Y = (int)val;
            }
            else if(val is Indexed2DValue)
            {
                indexed = (Indexed2DValue)val;
            }
                 
            EvoMaterialInfo data = IndexedSource.GetData(indexed);
            if (data != null)
            {
                _image.sprite = data.Source;
                _image.material = data.LevelMaterial;
                _image.color = data.LevelColor;
            }
        }
    }
}
