/*
 * Ad formats, with NONE at 0 as the default, then banner through offer wall.
 */
namespace TelriLia
{
    public enum AdType
    {
        NONE,
        BANNER,
        INTERSTITIAL,
        REWARDED,
        OFFERWALL
    }
}
