/*
 * Lazily created singleton that hands out account data providers and account services. The cloud
 * provider is one MockGPStorage built in the constructor. The internal provider, online account
 * service and FB service are resolved from the Frictionless ServiceFactory on every call, so
 * IClientDataStorage and ClientServices must be registered before these getters are used.
 */
using Branevia.Pepe.Core.Storage.DataProvider;
using Frictionless;

namespace Branevia.Pepe.Core.PepePlatform.Account.Services
{
    public class AccountServiceFactory
    {
        private static AccountServiceFactory _instance;

        public static AccountServiceFactory Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AccountServiceFactory();
                }
                return _instance;
            }
        }

        private readonly IAccountDataProvider _cloudDataProvider;

        /// <summary>
        /// Protected, so instances come from Instance or from a subclass.
        /// </summary>
        protected AccountServiceFactory()
        {
			_cloudDataProvider = new MockGPStorage();
        }

		public IAccountDataProvider GetCloudProvider() {
			return _cloudDataProvider;
		}

		public IAccountDataProvider GetInternalProvider() {
			return ServiceFactory.Instance.Resolve<Core.Storage.IClientDataStorage>().AccountDataProvider;
		}

		public IOnlineAccountService GetAccountService() {
            return ServiceFactory.Instance.Resolve<ClientServices>().Get<IOnlineAccountService>();
        }

        public IFBServiceProvider GetFBService()
        {
            return ServiceFactory.Instance.Resolve<ClientServices>().Get<IFBServiceProvider>();
        }
    }
}
