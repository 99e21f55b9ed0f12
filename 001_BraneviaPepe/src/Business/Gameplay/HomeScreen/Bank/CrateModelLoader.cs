using System;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.HomeScreen.Bank
{
    /// <summary>
    /// Keeps at most one crate model instantiated. A new Load discards the previous model and its
    /// asset handle.
    /// </summary>
    public sealed class CrateModelLoader
    {
        private readonly AssetFacade _assetFacade;
        private GICrate _desiredCrate;
        private GameObject _loadedModel;
        private IAssetHandle _assetHandle;

        public Action<GameObject> OnModelLoaded;

        public CrateModelLoader()
        {
            _assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();
        }

        public void Load(GICrate giCrate)
        {
            Unload();
            _desiredCrate = giCrate;

            // The callback can arrive after another Load or an Unload. OnAssetLoaded uses the
            // captured crate to detect that it is stale.
            _assetFacade.GetAssetFromAssetMapByType(giCrate.Name, giCrate.AssetsMap,
                (handle) => OnAssetLoaded(handle, giCrate), EAssetType.Model);
        }

        public void Unload()
        {
            _desiredCrate = null;
            // The handle is unloaded and cleared here together with the model. The model and
            // handle are always replaced together in OnAssetLoaded.
            UnityEngine.Object.Destroy(_loadedModel);
            _loadedModel = null;

            if (_assetHandle != null)
                _assetHandle.Unload();
            _assetHandle = null;
        }

        private void OnAssetLoaded(IAssetHandle handle, GICrate thisCrate)
        {
            //PHG-4900: if the game is unloading the bank when the asset loads,
            //it needs to get rid of the loaded bunddle in order to avoid mem leak.          
            if (_loadedModel != null || _desiredCrate == null || !string.Equals(_desiredCrate.Id, thisCrate.Id, StringComparison.Ordinal))
            {
                // A late or stale load only releases its handle, so an outdated asset never
                // replaces or doubles the current model.
                handle.Unload();
                return;
            }

            _assetHandle = handle;
            _loadedModel = _assetFacade.SafeInstantiateCrate(handle.Asset);

            if (OnModelLoaded != null)
                OnModelLoaded(_loadedModel);
        }
    }
}
