/*
 * Lower-case and upper-case spellings are distinct members, for example mopub is 1 and MOPUB is 3.
 */
namespace TelriLia
{
    public enum AdMediator
    {
        none,
        mopub,
        upsight,
        MOPUB,
        TAPJOY
    }
}
