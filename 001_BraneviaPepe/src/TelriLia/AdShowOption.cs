namespace TelriLia
{
    /// <summary>Decides whether an ad of a type may be offered at a placement.</summary>
    public abstract class AdShowOption
    {
        public abstract Availability IsPlacementAvailable(AdType adType, Placement placement);

        public Availability IsBannerPlacementAvailable(Placement placement)
        {
            return IsPlacementAvailable(AdType.BANNER, placement);
        }
    }
}
