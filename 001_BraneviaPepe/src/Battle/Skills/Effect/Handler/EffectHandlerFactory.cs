/*
 * Static access point that routes every handler lookup to one DefaultEffectHandlerFactory built
 * once.
 */
namespace Branevia.Pepe.Battle.Skills.Effect.Handler
{
	class EffectHandlerFactory
	{
		private static readonly IEffectHandlerFactory _factory;
		
		static EffectHandlerFactory()
		{
			_factory = new DefaultEffectHandlerFactory();
		}

		public static IEffectHandler GetEffectHandler(BaseEffect effect) => _factory.GetEffectHandler(effect);
	}
}
