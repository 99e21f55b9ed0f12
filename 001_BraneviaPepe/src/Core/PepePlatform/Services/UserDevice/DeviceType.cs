/*
 * Device platforms; Android is zero and the default, Unknown is last.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.UserDevice
{
	public enum DeviceType
	{
		Android,
		iOS,
		Unknown
	}
}
