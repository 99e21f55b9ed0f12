namespace Branevia.Pepe.Business.UI.UIMessages
{
    /// <summary>
    /// Sent when a region is picked; Origin names the screen the pick came from.
    /// </summary>
    public class RegionSelectedMessage
    {

        public enum EOrigin
        {

            CityBuilder,
            Collection,
            Gacha,
            Shop,
            Campaign

        }

        /// <summary>
        /// Tells listeners which screen raised the selection, so each flow can react only to its
        /// own origin.
        /// </summary>
        public EOrigin Origin;
        /// <summary>
        ///     will come empty if its on a map ( not the location_main ) - should not provide a region button )
        /// </summary>
        public string RegionId;

    }

}
