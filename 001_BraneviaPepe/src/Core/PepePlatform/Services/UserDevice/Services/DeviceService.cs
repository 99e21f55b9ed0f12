/*
 * Collects device information once per instance. The constructor asks Unity for the advertising
 * identifier asynchronously, and the callback builds a DeviceData, raises
 * OnDeviceInformationInitialized and sets Initialized. If the platform rejects the request, the
 * same callback runs straight away with a null id, tracking off and an error message. Dispose
 * clears the data, the subscribers and the flag.
 */
using System;
using Cymetec;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Services.UserDevice.Services
{
	public class DeviceService : IDisposable
	{
	    public DeviceService()
		{
		    DeviceInfo = null;

            // A false return means no callback will come, so the handler is called here instead.
            // In that case the event fires during construction, before any handler can be
            // attached, so callers should read Initialized and DeviceInfo rather than rely on the
            // event alone.
            if (!Application.RequestAdvertisingIdentifierAsync(HandleAdvertisingIdentifierInitialized))
	        {
                HandleAdvertisingIdentifierInitialized(null, false, "Platform does not support advertising identifier.");
                Initialized = true;
            }
        }

        public event Action<DeviceData> OnDeviceInformationInitialized;

        /// <summary>
        /// Information about the device.
        /// </summary>
        public DeviceData DeviceInfo { get; protected set; }

        /// <summary>
        /// Object is initialized and its data valid.
        /// </summary>
        public bool Initialized { get; private set; }

        /// <summary>
        /// Initializes the new device information object
        /// </summary>
        private void HandleAdvertisingIdentifierInitialized(string advertisingId, bool trackingEnabled, string errorMsg)
        {
            // An error only leaves a breadcrumb. The device data is still built, with whatever id
            // and tracking values were received.
            if (!string.IsNullOrEmpty(errorMsg))
            {
                CymetecPlatform.Instance.LeaveErrorReportingBreadcrumb(
                    string.Format("Failed to retrieve full device information: {0}", errorMsg));
            }

            // The type and vendor id are constants, so every DeviceData built here reports Android
            // with a null vendor id.
            const DeviceType deviceType = DeviceType.Android;
            const string deviceVendorId = null;
            var deviceUniqueIdentifier = SystemInfo.deviceUniqueIdentifier;
            DeviceInfo = new DeviceData(deviceType, deviceVendorId, deviceUniqueIdentifier,
                                        trackingEnabled, advertisingId, CymetecPlatform.Instance.DeviceToken);

            // Subscribers are notified before Initialized becomes true.
            DeviceInformationInitialized(DeviceInfo);
            Initialized = true;
        }

        

        protected virtual void DeviceInformationInitialized(DeviceData deviceInfo)
        {
            if (OnDeviceInformationInitialized != null)
            {
                OnDeviceInformationInitialized(deviceInfo);
            }
        }

        public void Dispose()
        {
            Initialized = false;
            // Dropping all subscribers stops later notifications from reaching old listeners.
            OnDeviceInformationInitialized = null;
            DeviceInfo = null;
        }
    }
}
