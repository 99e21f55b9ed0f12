/*
 * Declares the solo star crate sub-service contract: fetching crate info, claiming a tier with
 * reward drops or an error text delivered by callback, the latest info and whether a fetch is
 * still running, plus public delegates for fetch start and success.
 */
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.Services.SoloStarCrate.Model;
using System;
using System.Collections.Generic;

namespace Branevia.Pepe.Core.PepePlatform.Services.SoloStarCrate
{
    public abstract class ISoloStarCrateService : IClientSubService
    {
        public Action OnGetSoloStarCrateInfoRequestSucess;
        public Action OnGetSoloStarCrateInfoStart;

        protected ISoloStarCrateService(ClientServices pParent) : base(pParent){}

        public abstract void GetSoloStarCrateInfo();
        public abstract void ClaimClaimSoloStarCrate(string tierId, Action<List<GIItemDropEntity>> sucessCallback, Action<string> errorCallback);
        public abstract SoloStarCrateInfo CurrentSoloStarCrateInfo { get; }
        public abstract Boolean IsRunningGetSoloStarCrateInfo { get; }
    }
}
