/*
 * In Start, makes sure an SPAppRatingMessage component exists on the same GameObject, adding one
 * if absent. RegisterTemplate registers the app-rating template with SPMessages.
 */
using UnityEngine;
using Cymetec.GameNative.MessageTemplate;

namespace Cymetec.GameNative
{
    public class SPRegisterMessageTemplate : MonoBehaviour
    {
        private SPAppRatingMessage appRatingMessage;

        void Start()
        {
            appRatingMessage = GetComponent<SPAppRatingMessage>();

            if (appRatingMessage == null)
            {
                appRatingMessage = gameObject.AddComponent<SPAppRatingMessage>();
            }
        }

        public void RegisterTemplate()
        {
            SPAppRatingMessageTemplate.Instance.Register();
        }
    }
}
