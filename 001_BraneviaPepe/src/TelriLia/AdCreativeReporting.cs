using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TelriLia
{
    /// <summary>Opens a mail with the details of the last displayed ad, to report its creative.</summary>
    public static class AdCreativeReporting
    {
        public static void ReportEmail(List<AdAttribute> adInfo)
        {
            string body = string.Join("\n", adInfo.Select(a => a.Name + ": " + a.Value));
            Application.OpenURL("mailto:?subject=" + Uri.EscapeDataString("Ad creative report") + "&body=" + Uri.EscapeDataString(body));
        }
    }
}
