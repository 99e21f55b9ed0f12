/*
 * Supplies PlatformHelper's banner size through two overrides that return constants and read
 * nothing from the device.
 */
namespace TelriLia.Util
{
    /// <summary>Android's standard banner is 320 by 50 dp.</summary>
    public class AndroidHelper : PlatformHelper
    {
        protected override int BannerWidthPoints
        {
            get { return 320; }
        }

        protected override int BannerHeightPoints
        {
            get { return 50; }
        }
    }
}
