/*
 * A context with no extra data, for when only the model and the outcome lists are needed.
 */
using Branevia.Pepe.Battle.Model;

namespace Branevia.Pepe.Battle.Skills
{
    public class PrankStateContext : PrankContext
    {
        public PrankStateContext(PrankModel prankModel)
        : base(prankModel)
        {
        }
    }
}
