/*
 * A message type with no data, raised by RewardScreenBackgroundBlocker on background clicks.
 */
namespace Branevia.Pepe.Business.UI.Rewards
{
    public class RewardScreenBackgroundClickMessage
    {
    }
}
