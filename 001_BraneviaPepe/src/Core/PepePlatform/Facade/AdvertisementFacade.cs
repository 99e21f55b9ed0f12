/*
 * Looks up BaseAdvertisementService once through the ClientServices registry at construction. It
 * then forwards video reward requests to it, passing the success and error callbacks on unchanged.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Services.Advertisement;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;

namespace Branevia.Pepe.Core.PepePlatform.Facade {
	public class AdvertisementFacade {
		private readonly BaseAdvertisementService _service;

		public AdvertisementFacade() {
			_service = Frictionless.ServiceFactory.Instance.Resolve<ClientServices>().Get<BaseAdvertisementService>();
		}

		public void GetVideoReward(Action<List<GIItemDropEntity>> onSuccess, Action onError) {
			_service.GetVideoReward(onSuccess, onError);
		}
	}
}
