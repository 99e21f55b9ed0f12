/*
 * Crate-delivery service with no scheduling. NextDeliveryTime is fixed at 0, Initialize only marks
 * the service initialized, and AfterInitialize has nothing to do.
 */
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;

namespace Branevia.Pepe.Core.PepePlatform.Services.CrateDelivery
{
    public class CrateDeliveryServiceLocal : BaseCrateDeliveryService
    {
        #region Constructors
        public CrateDeliveryServiceLocal(ClientServices pParent)
            : base(pParent)
        {
        }
        #endregion

        #region Properties
        public override int NextDeliveryTime
        {
            get { return 0; }
        }
        #endregion

        #region Public Methods
        public override void Initialize()
        {
            Initialized = true;
        }

        public override void AfterInitialize()
        {
        }
        #endregion
    }
}
