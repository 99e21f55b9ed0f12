/*
 * Value-type payload for a speed button press carrying one SpeedUp flag, false by default.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.InputHandler
{
  public struct OnSpeedButtonClick
  {
    public bool SpeedUp;
  }
}
