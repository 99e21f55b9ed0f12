namespace TelriLia
{
    /// <summary>
    /// NONE is 0, the default for an unset event. Values are implicit, so inserting a member
    /// renumbers every later one.
    /// </summary>
    public enum AdEvent
    {
        NONE,
        AD_LOAD_REQUESTED,
        AD_ATTEMPTED,
        AD_ATTEMPT_FAILED,
        AD_ATTEMPT_SUCCEEDED,
        AD_LOADED,
        AD_LOAD_FAILED,
        AD_DISPLAY_REQUESTED,
        AD_DISPLAYED,
        AD_DISPLAY_FAILED,
        AD_DISMISSED,
        AD_CLICKED,
        AD_REWARDED,

        AD_LOAD_OPP_REACHED,
        AD_LOAD_OPP_SKIPPED,
        AD_DISPLAY_OPP_REACHED,
        AD_DISPLAY_OPP_SKIPPED,

        // Specific events from Ad networks.
        // They won't be captured by analytics by default unless included in the allowed_attributes list. 
        MOPUB_EVENT
    }
}
