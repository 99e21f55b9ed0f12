/*
 * Swaps a placeholder home-screen item for its real model once HomeScreenAssetPreloader has the
 * asset for _itemType. It polls the preloader every 0.2 seconds in LateUpdate instead of waiting
 * for a callback. On success it instantiates the model next to this object and copies the model's
 * box collider shape onto _collider. It then passes the instance to this object's
 * BaseHomeScreenSlot, removes the ghost and this loader, and static-batches the parent.
 */
using Branevia.Pepe.Business.Gameplay.HomeScreen.Data;
using Branevia.Pepe.Business.Loading.Steps;
using Branevia.Pepe.Common.AssetBundleSystem;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.HomeScreen
{
    public class HomeScreenItemLoader : MonoBehaviour
    {
        [SerializeField] private EHomeScreenItemType _itemType;
        [SerializeField] private BoxCollider _collider;
        [SerializeField] private GameObject _ghost;

        private bool _isWaitingForAsset;
        private HomeScreenAssetPreloader _assetPreloader;

        private float _timeToCheckForAsset;

        private void Start()
        {
            _assetPreloader = ServiceFactory.Instance.Resolve<HomeScreenAssetPreloader>();
            _isWaitingForAsset = true;
        }

        private void LateUpdate()
        {
            if (_isWaitingForAsset)
            {
                _timeToCheckForAsset += Time.deltaTime;

                // Polling interval: the preloader is asked at most about five times per second
                // until it returns a handle.
                if (_timeToCheckForAsset >= 0.2f)
                {
                    _timeToCheckForAsset = 0f;
                    var handle = _assetPreloader.GetAssetForHomeScreenItem(_itemType);
                    if (handle != null)
                    {
                        OnModelLoaded(handle);
                    }
                }
            }
        }

        private void OnModelLoaded(IAssetHandle assetHandle)
        {
            _isWaitingForAsset = false;
            var asset = Instantiate((GameObject)assetHandle.Asset, transform.parent);
            // Only the first BoxCollider found in the model is copied; it is then destroyed, so
            // input raycasts hit _collider on this object.
            var tempCollider = asset.GetComponentInChildren<BoxCollider>();
            if (tempCollider != null)
            {
                _collider.center = tempCollider.center;
                _collider.size = tempCollider.size;
                Destroy(tempCollider);
            }

            // Needs a BaseHomeScreenSlot on the same object, since the result is used without a
            // null check.
            var baseHomeScreenSlot = GetComponent<BaseHomeScreenSlot>();
            baseHomeScreenSlot.OnModelInstantiated(asset);
            Destroy(_ghost);
            // Destroy takes effect at the end of the frame, so the batching call below still runs,
            // and LateUpdate stops polling once the loader is gone.
            Destroy(this);
            StaticBatchingUtility.Combine(transform.parent.gameObject);
        }
    }
}
