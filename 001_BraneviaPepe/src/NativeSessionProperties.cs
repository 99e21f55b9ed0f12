using System.Globalization;
using UnityEngine;

/// <summary>
/// The device facts of this session. The Android native info plug-in would add the hardware ids;
/// what only it knows stays null (reported as unknown) where it is absent, as here.
/// </summary>
public class NativeSessionProperties
{
    public NativeSessionProperties()
    {
        DeviceModel = SystemInfo.deviceModel;
        Locale = CultureInfo.CurrentCulture.Name;
    }

    public string AppBuildNumber { get; private set; }
    public string DeviceBrand { get; private set; }
    public string DeviceManufacturer { get; private set; }
    public string DeviceModel { get; private set; }
    public string Locale { get; private set; }
    public string DeviceCarrier { get; private set; }
    public bool? IsRooted { get; private set; }
    public string OpenGLVersion { get; private set; }
    public string DeviceId { get; private set; }
    public string SerialNumber { get; private set; }
    public string AndroidId { get; private set; }
    public string MacAddress { get; private set; }
}
