using System;
using Branevia.Pepe.Core.PepePlatform.Services.SoloStarCrate;
using Branevia.Pepe.Core.PepePlatform.Services.SoloStarCrate.Model;
using Frictionless;

namespace Branevia.Pepe.Core.PepePlatform.Facade
{
    /// <summary>
    /// The solo star crate for the views: its current info, a way to ask for it again, and the
    /// service's start and success of that request as events.
    /// </summary>
    public class SoloStarCrateFacade
    {
        private ISoloStarCrateService _service;

        private ISoloStarCrateService Service
        {
            get { return _service ?? (_service = ServiceFactory.Instance.Resolve<ClientServices>().Get<ISoloStarCrateService>()); }
        }

        public event Action OnGetSoloStarCrateInfoStart
        {
            add { Service.OnGetSoloStarCrateInfoStart += value; }
            remove { Service.OnGetSoloStarCrateInfoStart -= value; }
        }

        public event Action OnGetSoloStarCrateInfoSucess
        {
            add { Service.OnGetSoloStarCrateInfoRequestSucess += value; }
            remove { Service.OnGetSoloStarCrateInfoRequestSucess -= value; }
        }

        public SoloStarCrateInfo CurrentSoloStarCrateInfo
        {
            get { return Service.CurrentSoloStarCrateInfo; }
        }

        public void GetSoloStarCrateInfo()
        {
            Service.GetSoloStarCrateInfo();
        }
    }
}
