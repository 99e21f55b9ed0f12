using UnityEngine;

namespace TelriLia
{
    /// <summary>
    /// NONE means no failure and is the default; UNKNOWN is a failure with no known cause.
    /// </summary>
    public enum AdFailureReason
    {
        NONE,
        UNKNOWN,
        NO_FILL,        // There was no advertisement to show.
        NO_AD_READY,    // no ad is loaded and can't be shown
        PLACEMENT_CAPPED, // When the placement is capped and we ignore the request
        ALREADY_LOADED, // A load request came while an ad is already loaded
        ALREADY_LOADING, // A load request came while an ad is already being loaded
        ALREADY_SHOWING, // A show request came while an ad of the type is on screen
        AD_CANCELED // A newer request replaced this one
    }
}
