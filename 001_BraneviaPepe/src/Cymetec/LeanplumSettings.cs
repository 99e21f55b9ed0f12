/*
 * Plain data holders: a pending named event with its arguments, a pending purchase with its dollar
 * amount and store SKU, and the Leanplum app id, keys and sender id.
 */
namespace Cymetec
{
    internal class PendingEvent
    {
        internal string Name { get; set; }
        internal System.Collections.Generic.Dictionary<string, object> Args { get; set; }
    }

    internal class PendingPurchaseEvent
    {
        internal double AmountUsDollars { get; set; }
        internal string StoreSku { get; set; }
    }

    public class LeanplumSettings
    {
        public string AppId { get; set; }
        public string DevKey { get; set; }
        public string ProdKey { get; set; }
        public string GcmSenderId { get; set; }
    }

}
