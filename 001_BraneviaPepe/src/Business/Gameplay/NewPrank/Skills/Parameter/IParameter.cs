/*
 * A value of type T computed from a target character; because T is covariant, an
 * IParameter<string> can be used where an IParameter<object> is expected.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Parameter
{
	public interface IParameter<out T>
	{
		T Evaluate(PrankCharacter targetCharacter);
	}
}
