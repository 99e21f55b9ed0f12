/*
 * Loading step that asks the prank data provider for its factory, then waits frame by frame
 * through WaitUntil until the provider reports IsInitialized, which ends the step.
 */
using System.Collections;
using UnityEngine;

namespace Branevia.Pepe.Business.Loading
{
    public class InitializePrankDataProviderFactory : BaseLoadingStep
    {
        private readonly ILoadingPrankDataProvider _prankDataProviderFactory;

        public InitializePrankDataProviderFactory(IMessageRouter messageRouter,
            ILoadingPrankDataProvider prankDataProviderFactory) : base(messageRouter)
        {
            _prankDataProviderFactory = prankDataProviderFactory;
        }

        protected override IEnumerator StartStep()
        {
            _prankDataProviderFactory.GetFactory();
            yield return new WaitUntil(() => _prankDataProviderFactory.IsInitialized);
        }
    }
}
