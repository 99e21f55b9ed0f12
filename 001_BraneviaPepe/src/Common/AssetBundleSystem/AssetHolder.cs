/*
 * MonoBehaviour that parents a temporary object under itself and later parents the final object
 * there too, hiding the temporary one. OnDestroy logs an error.
 */
using UnityEngine;

namespace Branevia.Pepe.Common.AssetBundleSystem
{
    public class AssetHolder : MonoBehaviour
    {
        private GameObject _temporaryAsset;
        
        public void HandleFinalAssetReady(string id, GameObject finalAsset)
        {
            // The temporary object is only deactivated, not destroyed or detached, so it stays a
            // child.
            if (_temporaryAsset != null) 
            {
                _temporaryAsset.SetActive(false);
            }
            
            finalAsset.transform.SetParent(transform);
        }

        public void SetTemporaryAsset(GameObject temporaryAsset)
        {
            _temporaryAsset = temporaryAsset;
            _temporaryAsset.transform.SetParent(transform);
        }
        
        public void OnDestroy() 
        {
            Debug.LogError("Destroyed??");
        }
    }
}
