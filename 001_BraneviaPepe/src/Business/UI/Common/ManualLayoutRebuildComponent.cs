/*
 * Marks this RectTransform's layout for rebuild one frame after each enable, and on demand from
 * the inspector context menu.
 */
using Branevia.Util;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Business.UI.Common
{
    [RequireComponent(typeof(RectTransform))]
    public class ManualLayoutRebuildComponent : MonoBehaviour
    {
        private void OnEnable()
        {
            EventProxy.InvokeNextFrame(Rebuild);
        }

        [ContextMenu("Rebuild Now")]
        private void Rebuild()
        {
            LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
        }
    }
}
