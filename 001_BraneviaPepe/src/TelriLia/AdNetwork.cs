namespace TelriLia
{
    /// <summary>
    /// Same member names as AdMediator, but a separate type; tapjoy exists only here.
    /// </summary>
    public enum AdNetwork
    {
        none,
        mopub,
        upsight,
        tapjoy
    }
}
