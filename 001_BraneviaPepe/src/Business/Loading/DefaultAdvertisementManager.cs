/*
 * Implements IAdvertisementManager by passing Initialize straight to the static
 * AdvertisementManager, so callers depend only on the interface.
 */
using Branevia.Messaging;
using Branevia.Pepe.Core.PepePlatform.Services.Advertisement;

namespace Branevia.Pepe.Business.Loading
{
    public class DefaultAdvertisementManager : IAdvertisementManager
    {
        #region Public methods

        public void Initialize ()
        {
            AdvertisementManager.Initialize ();
        }
        #endregion
    }
}
