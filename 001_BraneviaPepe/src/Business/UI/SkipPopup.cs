/*
 * Holds a single static, settable SkipPopups flag shared program-wide.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.UI
{
    public static class SkipPopup {

        public static bool SkipPopups {
            get;
            set;
        }
    }
}
