/*
 * An IEffect that also carries an integer Duration.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect
{
	public interface ITimedEffect : IEffect
	{
		int Duration { get; }
	}
}
