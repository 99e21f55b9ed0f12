/*
 * Holds a fixed snapshot of device identifiers, advertising state and a token, all set once by the
 * constructor with private setters. ToString lists all six values in declaration order.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.UserDevice
{
    public class DeviceData
    {
		public DeviceType DeviceType { get; private set; }
        public string DeviceVendorId { get; private set; }
        public string DeviceUniqueIdentifier { get; private set; }
        public bool AdvertisingTrackingEnabled { get; private set; }
        public string AdvertisingId { get; private set; }
        public string TitanToken { get; private set; }

        public DeviceData(DeviceType deviceType, 
                          string deviceVendorId, 
                          string deviceUniqueIdentifier,
                          bool advertisingTrackingEnabled,
                          string advertisingId,
                          string titanToken)
        {
            this.DeviceType = deviceType;
            DeviceVendorId = deviceVendorId;
            DeviceUniqueIdentifier = deviceUniqueIdentifier;
            AdvertisingTrackingEnabled = advertisingTrackingEnabled;
            AdvertisingId = advertisingId;
            TitanToken = titanToken;
        }

        public override string ToString()
        {
            // string.Format prints a null argument as empty text. For example, the null vendor id
            // that DeviceService passes appears as "DeviceVendorId: ,".
            return string.Format("[DeviceData = DeviceType: {0}, DeviceVendorId: {1}, DeviceUniqueIdentifier: {2}, AdvertisingTrackingEnabled: {3}, AdvertisingId: {4}, TitanToken: {5}]", 
                                 this.DeviceType, DeviceVendorId, DeviceUniqueIdentifier, AdvertisingTrackingEnabled, AdvertisingId, TitanToken);
        }
    }
}
