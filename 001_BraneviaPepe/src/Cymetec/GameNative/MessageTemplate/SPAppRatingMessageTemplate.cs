/*
 * Registers a message template named CymetecAppRating with SPMessages and passes each message it
 * delivers to whatever handlers are subscribed to OnMessageReceived. A single, lazily created
 * instance holds the event, so subscribers and the Register call must both go through Instance to
 * share it.
 */
using System;
using System.Collections.Generic;

namespace Cymetec.GameNative.MessageTemplate
{
    public class SPAppRatingMessageTemplate
    {
        private const string TemplateName = "CymetecAppRating";

        public event Action<Dictionary<string, string>> OnMessageReceived;
        private static SPAppRatingMessageTemplate instance = null;

        public static SPAppRatingMessageTemplate Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SPAppRatingMessageTemplate();
                    return instance;
                }
                else
                {
                    return instance;
                }
            }
        }

        public void Register()
        {
            var messageArgs = new SPMessageArgs();
            SPMessages.Instance.RegisterMessage(TemplateName, messageArgs, OnMessage);
        }

        public void OnMessage(Dictionary<string, string> args)
        {
            // If nothing is subscribed, the message arguments are dropped, and the null check
            // avoids invoking an empty event.
            if (OnMessageReceived != null)
            {
                OnMessageReceived(args);
            }
        }        
    }
}
