/*
 * A loading step that calls Initialize on the advertisement manager and finishes in the same
 * frame; the yield break only makes the method an iterator.
 */
using System.Collections;

namespace Branevia.Pepe.Business.Loading
{
	public class InitializeAdvertisementManager : BaseLoadingStep
	{
		private readonly IAdvertisementManager _advertisementManager;

		public InitializeAdvertisementManager(IMessageRouter messageRouter, IAdvertisementManager advertisementManager) : base(messageRouter)
		{
			_advertisementManager = advertisementManager;
		}

		protected override IEnumerator StartStep()
		{
			_advertisementManager.Initialize();
			yield break;
		}
	}
}
