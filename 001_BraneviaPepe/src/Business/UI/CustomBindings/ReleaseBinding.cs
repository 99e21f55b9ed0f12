/*
 * Command that HoldBinding invokes on pointer release after a completed hold.
 */
using Branevia.Pepe.Common.MVVM;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.CustomBindings
{
    [RequireComponent(typeof(HoldBinding))]
    public class ReleaseBinding : CommandBinding
    {
        public void OnPointerUp()
        {
            Invoke();
        }
    }
}
