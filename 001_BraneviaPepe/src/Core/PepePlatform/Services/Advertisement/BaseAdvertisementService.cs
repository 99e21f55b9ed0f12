/*
 * Base for advertisement sub-services: it passes the parent services to the sub-service base,
 * leaves GetVideoReward to subclasses and does nothing after initialization.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.Advertisement {
    using System;
    using System.Collections.Generic;
    using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
    using global::Pepe.Client.Services;

    public abstract class BaseAdvertisementService : IClientSubService, IAdvertisementService {
        protected BaseAdvertisementService(ClientServices pParent) : base(pParent) { }

        public abstract void GetVideoReward(Action<List<GIItemDropEntity>> onSuccess, Action onError);

        public override void AfterInitialize() {}
    }
}
