/*
 * Tints this object's material with a color looked up from an indexed data source. Awake caches
 * the shader property ID and takes the material from a Renderer, or else from a Graphic. SetValue
 * passes the bound Indexed2DValue to IndexedSource.GetData and applies the entry at ColorIndex
 * from the result.
 */
using Branevia.Pepe.Common.MVVM.Attributes;
using Branevia.Pepe.Common.MVVM.Bindings.CommonData;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Common.MVVM
{
    [BindingTypes(typeof(Indexed2DValue))]
    public class MaterialColorBinding : Binding
    {
        private Material _material;
        protected Indexed2DValue _index;
        [SerializeField, UsedImplicitly] private string _shaderParameter = "_TintColor";
        private int _shaderId;

        /// <summary>
        /// Position within the Colors array of the looked-up entry.
        /// </summary>
        [SerializeField] private int ColorIndex;
        [SerializeField] private EvoMaterialInfoDataSource IndexedSource;

        public MaterialColorBinding()
        {
        }

        protected override void Awake()
        {
            _shaderId = Shader.PropertyToID(_shaderParameter);
            Renderer _renderer = GetComponent<Renderer>();
            if (_renderer != null)
            {
                // Renderer.material gives this renderer its own instance of the material, so the
                // tint does not reach other renderers that share it.
                _material = _renderer.material;
                base.Awake();
                return;
            }
            Graphic _uiRenderer = GetComponent<Graphic>();
            if (_uiRenderer != null)
            {
                _material = _uiRenderer.material;
                base.Awake();
                return;
            }
            // With neither component present, _material stays null and every SetValue returns
            // early.
            Debug.LogError("No components found for fetching materials.");
            base.Awake();
        }

        protected override void SetValue(object val)
        {
            if (_material == null)
            {
                return;
            }
            var color = IndexedSource.GetData(val);


            // A null lookup result leaves the color unchanged without logging.
            if (color != null) 
            {
                // The index must lie inside the array: with 2 colors, ColorIndex 2 logs an error
                // instead of setting a color.
                if (color.Colors.Length > ColorIndex)
                {
                    _material.SetColor(_shaderId, color.Colors[ColorIndex]);
                }
                else
                {
                    Debug.LogError("Error in color configuration. " + IndexedSource.name + " does not have color " + ColorIndex + " on index (" + _index.X
                    + "," + _index.Y + ")");
                }
            }
        }
    }
}
