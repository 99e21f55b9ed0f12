/*
 * Value-type payload carrying a single ActiveValue flag.
 */
namespace Branevia.Pepe.Misc
{
	public struct MainCameraActiveValueChanged
	{
		public bool ActiveValue;
	}
}
