/*
 * Shared holder for the active maestro and view, set during setup and cleared on teardown.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Maestro;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView;

namespace Branevia.Pepe.Business.Gameplay.NewPrank
{
    public class NewPrankFacade
    {
        public PrankMaestro PrankMaestro { get; set; }
        public IPrankView PrankView { get; set; }
    }
}
