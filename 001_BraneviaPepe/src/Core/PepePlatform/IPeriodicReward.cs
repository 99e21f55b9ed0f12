/*
 * Abstract client sub-service base with no members of its own, built only from its parent
 * ClientServices.
 */
namespace Branevia.Pepe.Core.PepePlatform
{
    using Branevia.Pepe.Core.PepePlatform.Model;

    public abstract class IPeriodicReward : IClientSubService
    {
        protected IPeriodicReward(ClientServices pParent) : base(pParent)
        {
        }
    }
}
