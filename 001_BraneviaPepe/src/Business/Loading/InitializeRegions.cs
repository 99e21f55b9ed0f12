/*
 * Loading step that starts the region setup preload and then yields one frame at a time until the
 * region setup exposes a non-null Instance.
 */
using Branevia.Pepe.Business.Gameplay.Prank.Data;
using System.Collections;

namespace Branevia.Pepe.Business.Loading
{
    public class InitializeRegions : BaseLoadingStep
    {
        private readonly IRegionSetup _regionSetup;

        public InitializeRegions(IMessageRouter messageRouter, IRegionSetup regionSetup) : base(messageRouter)
        {
            _regionSetup = regionSetup;
        }
        protected override IEnumerator StartStep()
        {
            _regionSetup.Preload();
            while (_regionSetup.Instance == null)
            {
                yield return null;
            }
        }
    }
}
