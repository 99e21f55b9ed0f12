namespace TelriLia
{
    /// <summary>
    /// The network that served an ad; a separate type from AdMediator. The upper-case names are
    /// the ones the ads layer of 002_TelriLia decodes.
    /// </summary>
    public enum AdNetwork
    {
        none,
        mopub,
        upsight,
        tapjoy,
        MOPUB,
        TAPJOY,
        ADCOLONY,
        ADMOB,
        AOL,
        APPLOVIN,
        APPONBOARD,
        CHARTBOOST,
        FACEBOOK,
        INMOBI,
        IRONSOURCE,
        UNITYADS,
        VUNGLE
    }
}
