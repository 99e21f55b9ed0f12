/*
 * Picks the Image material from a serialized array by the bound int index.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Common.MVVM
{
    [RequireComponent(typeof(Image))]
    [Attributes.BindingTypes(typeof(int))]
    public class IndexBasedImageMaterialBinding : Binding
    {
        [SerializeField, UsedImplicitly]
        private Material[] _sources;

        private Image _image;

        protected override void Awake()
        {
            _image = GetComponent<Image>();

            base.Awake();
        }

        protected override void SetValue(object val)
        {
            if (_image != null && _sources != null)
            {
                int selectedIdx = (int)val;
                // For example, with 3 materials the value 2 selects the third one, while -1, 3 or
                // an empty slot leave the material unchanged.
                if (selectedIdx > -1 && selectedIdx < _sources.Length && _sources[selectedIdx] != null)
                    _image.material = _sources[selectedIdx];
            }
        }
    }
}
