/*
 * A hint for tooltip placement, and a delegate that receives a tooltip to recycle.
 */
namespace Branevia.Pepe.Business.UI.Rewards
{
	public enum ETooltipPositionHint
	{
		Bottom,
		Top,
		Auto
	}

	public delegate void RecycleTooltipDelegate(RewardTooltipViewModel tooltip);
}
