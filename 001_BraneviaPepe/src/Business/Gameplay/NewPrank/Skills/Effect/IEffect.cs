/*
 * Base effect data: chance, power, target selector and feedback step.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect
{
	public interface IEffect
	{
		float Chance { get; }
		float Power { get; }
		ETargetType Target { get; }
		int FeedbackStep { get; }
	}
}
