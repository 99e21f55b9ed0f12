/*
 * Subscribes in Start to the app-rating template's event. Each message then tracks a
 * sys.app_rating_prompt event and requests an app review, ignoring the message arguments.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Cymetec.GameNative.MessageTemplate;

namespace Cymetec.GameNative
{
    public class SPAppRatingMessage : MonoBehaviour
    {
        void Start()
        {
            SPAppRatingMessageTemplate.Instance.OnMessageReceived += DisplayRatingsPrompt;
        }

        void DisplayRatingsPrompt(Dictionary<string, string> obj)
        {
            CymetecPlatform.Instance.TrackCustomEvent("sys.app_rating_prompt", null, false);
            CymetecPlatform.Instance.RequestAppReview();
        }
    }
}
