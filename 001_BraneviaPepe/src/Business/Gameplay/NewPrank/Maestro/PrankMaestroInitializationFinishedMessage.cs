/*
 * Data carried when maestro initialization finishes: the maestro, the battle's model and its view.
 */
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Maestro
{
    public class PrankMaestroInitializationFinishedMessage
    {
        public PrankMaestro PrankMaestro;
        public PrankModel PrankModel;
        public IPrankView PrankView;
    }
}
