/*
 * Writes the bound number to one LayoutElement size setting, chosen by _inputType, after first
 * passing the value to the base SetValue.
 */
using Branevia.Pepe.Common.MVVM.Attributes;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
    [RequireComponent(typeof(LayoutElement))]
    [BindingTypes(typeof(float))]
    public class LayoutElementResizerBinding : Binding
    {
        [SerializeField]
        private ELayoutAttribute _inputType;

        /// <summary>
        /// Each member names the LayoutElement property that SetValue writes. An undefined enum
        /// value falls through to the default case and sets preferredHeight.
        /// </summary>
        public enum ELayoutAttribute
        {
            PreferredWidth, 
            PreferredHeight,
            FlexibleWidth,
            FlexibleHeight,
            MinWidth,
            MinHeight,
        }

        private LayoutElement _layoutElement;
        
        protected override void SetValue(object obj)
        {
            base.SetValue(obj);
            if (_layoutElement == null)
            {
                // Fetched on first use and cached.
                _layoutElement = GetComponent<LayoutElement>();
            }

            // Convert.ToSingle accepts any IConvertible number, so an int 120 becomes 120f and
            // null becomes 0. A string that is not a number throws FormatException.
            float value = System.Convert.ToSingle(obj);
            switch (_inputType)
            {
                case ELayoutAttribute.PreferredWidth:
                    _layoutElement.preferredWidth = value;
                    break;
                case ELayoutAttribute.PreferredHeight:
                    _layoutElement.preferredHeight = value;
                    break;
                case ELayoutAttribute.FlexibleWidth:
                    _layoutElement.flexibleWidth = value;
                    break;
                case ELayoutAttribute.FlexibleHeight:
                    _layoutElement.flexibleHeight = value;
                    break;
                case ELayoutAttribute.MinWidth:
                    _layoutElement.minWidth = value;
                    break;
                case ELayoutAttribute.MinHeight:
                    _layoutElement.minHeight = value;
                    break;
                default:
                    _layoutElement.preferredHeight = value;
                    break;
            }

        }
    }
}
