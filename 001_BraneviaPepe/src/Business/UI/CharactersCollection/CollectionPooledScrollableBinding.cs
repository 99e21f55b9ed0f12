/*
 * Binds the pooled scroll list to collection rows, pairing CollectionRowContainerData with
 * CollectionRowContainerViewModel.
 */
using Branevia.Pepe.Common.MVVM.Bindings.PooledScroll;

namespace Branevia.Pepe.Business.UI.CharactersCollection
{
    public class CollectionPooledScrollableBinding : PooledScrollableBinding<CollectionRowContainerViewModel, CollectionRowContainerData>
    {
    }
}
