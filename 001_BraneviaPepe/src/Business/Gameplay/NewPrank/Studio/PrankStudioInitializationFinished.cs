/*
 * Carries one PrankModel reference in a public, freely settable field.
 */
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Studio {
	public class PrankStudioInitializationFinished {
		public PrankModel PrankModel;
	}
}
