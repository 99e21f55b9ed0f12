namespace Cymetec
{
    /// <summary>
    /// Order rises with urgency; Low is 0 and the default value.
    /// </summary>
    public enum AnalyticsEventPriority
    {
        Low,    //Low Priority events are batched. If like 10 happen within 4 seconds of each other, they'll send together
        Medium, //Medium Priority events are batched. If like 10 happen within 2 seconds of each other, they'll send together
        High    //High Priority events are not batched. They send immediately.
    }
}
