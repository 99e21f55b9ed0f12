/*
 * Platform values: All, 0x03, equals Android 0x01 combined with iOS 0x02 by bitwise or.
 */
namespace Branevia.Pepe.Common.AssetFileSystem
{
	public enum EAssetUploaderPlatform
	{
		None		= 0x00,
		Android		= 0x01,
		iOS			= 0x02,
		All			= 0x03
	}
}
