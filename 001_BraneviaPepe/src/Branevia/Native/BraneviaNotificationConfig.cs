namespace Branevia.Native
{
    /// <summary>
    /// One local notification: shown Timer milliseconds after scheduling, opening DeepLink.
    /// </summary>
    public class BraneviaNotificationConfig
    {
        public int Id;
        public long Timer;
        public string Title;
        public string Message;
        public string DeepLink;
    }
}
