/*
 * Carries the shake preset to apply to the camera.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.CameraView
{
	public struct ShakeCameraMessage
	{
		public ShakePresetData PresetData;
	}
}
