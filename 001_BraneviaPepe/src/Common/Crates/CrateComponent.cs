using System;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Common.Crates
{
    /// <summary>
    /// The CrateComponent handles displaying the Crate in the Crate/Glitch phase of both the Pepe Raid and the Baddie Raid.
    /// The component is attached to a scene as a prefab. The instantiated crate's lifecycle is tied to this prefab
    /// and will only be visible to the user during the phase. 
    /// </summary>
    public class CrateComponent : MonoBehaviour
    {
        public static CrateComponent CrateObjectInstance;
        
        private MatchMakingFacade _matchMakingFacade;
        private Branevia.Pepe.Common.Assets.AssetFacade _assets;
        private GameObject _crateInstance;

        [UsedImplicitly]
        private void Awake()
        {
            _matchMakingFacade = ServiceFactory.Instance.Resolve<MatchMakingFacade>();
            _assets = ServiceFactory.Instance.Resolve<Branevia.Pepe.Common.Assets.AssetFacade>();
        }

        [UsedImplicitly]
        private void OnEnable()
        {
            if (_matchMakingFacade == null || _matchMakingFacade.SelectedRaidTarget == null)
                return;
            
            var crate = _matchMakingFacade.SelectedRaidTarget.Crate;

            _assets.GetAssetFromAssetMapByType(crate.Name, crate.AssetsMap, asset =>
            {
                var prefab = (GameObject)asset.Asset;
                var cratePrefab = UnityEngine.Object.Instantiate(prefab);

                ConfigurePosition(cratePrefab);
                _crateInstance = cratePrefab;

                cratePrefab.transform.SetParent(gameObject.transform, worldPositionStays: false);
            }, Core.PepePlatform.Services.GameItem.EAssetType.Model);
            
            if (CrateObjectInstance != null)
            {
                Debug.LogWarning("[CrateComponent::OnEnable] CrateObjectInstance is not null. Possible memory leak.");
            }
            CrateObjectInstance = this;
        }

        private static void ConfigurePosition(GameObject instantiatedCrate)
        {
            instantiatedCrate.transform.position = Vector3.zero;
            instantiatedCrate.transform.rotation = Quaternion.identity;
            instantiatedCrate.transform.localScale = new Vector3(2, 2, 2);
        }

        [UsedImplicitly]
        private void OnDisable()
        {
            if (_crateInstance != null)
            {
                Destroy(_crateInstance);
                _crateInstance = null;
            }
            if (CrateObjectInstance == this)
            {
                CrateObjectInstance = null;
            }
        }
    }
}
