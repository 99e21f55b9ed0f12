/*
 * A Preload step and a lookup that returns the IAssetHandle for a home screen item type.
 */
using Branevia.Pepe.Business.Gameplay.HomeScreen.Data;
using Branevia.Pepe.Common.AssetBundleSystem;

namespace Branevia.Pepe.Business.Loading
{
    public interface IHomeScreenAssetPreloader
    {
        void Preload();
        IAssetHandle GetAssetForHomeScreenItem(EHomeScreenItemType type);
    }
}
