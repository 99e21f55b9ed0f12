/*
 * Drives the alpha of the CanvasGroup on this object from the bound value. The value is converted
 * to a float on every update, and the component is looked up once and then cached.
 */
using System;
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
    [RequireComponent(typeof(CanvasGroup))]
    public class CanvasGroupAlphaBinding : Binding
    {
        private CanvasGroup _canvasGroupInstance;

        private CanvasGroup _canvasGroup
        {
            get { return _canvasGroupInstance ?? (_canvasGroupInstance = GetComponent<CanvasGroup>()); }
        }

        protected override void SetValue(object val)
        {
            _canvasGroup.alpha = Convert.ToSingle(val);
        }
    }
}
