namespace Cymetec
{
    /// <summary>
    /// Values are implicit, so inserting a member renumbers every later one. Any type name not
    /// listed here counts as Custom.
    /// </summary>
    public enum AnalyticsEventType
    {
        // Platform events that originate from within the Client SDK
        Game, //Sent from the App
        DeviceProperty, //Sent from the App
        UnregisterDeviceProperty,
        ClearDeviceProperties,
        ABTest, //Client-only

        // Backend events which the TAPI Server receives from the game client.
        // Originate from within DW_Analytics.
        Business,
        Advertisement,
        Error, // Sent from the App
        // Backend events which the TAPI Server receives from external services
        // This is an open enumeration. Everything else is a "custom" event type.
        Custom
    }
}
