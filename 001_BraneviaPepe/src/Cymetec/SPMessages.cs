using System.Collections.Generic;

namespace Cymetec
{
    /// <summary>
    /// The in-app message templates that the game registered, by name; a message sent with that
    /// template name goes to the template's receiver.
    /// </summary>
    public class SPMessages
    {
        private static SPMessages _instance;
        private readonly Dictionary<string, SPMessageReceiver> _receivers = new Dictionary<string, SPMessageReceiver>();

        public static SPMessages Instance
        {
            get { return _instance ?? (_instance = new SPMessages()); }
        }

        public void RegisterMessage(string templateName, SPMessageArgs args, SPMessageReceiver receiver)
        {
            _receivers[templateName] = receiver;
        }
    }
}
