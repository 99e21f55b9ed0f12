/*
 * Holds a region's id, its matrix component and the settings used when placing spawn points under
 * SpawnPointRoot.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.CityBuilding
{
    [RequireComponent(typeof(MatrixBase))]
    public class RegionManager : MonoBehaviour
    {
        public string RegionId => _regionId;

        [SerializeField]
        [UsedImplicitly]
        private string _regionId;

        public MatrixBase RegionMatrix { get; private set; }
        
        public Transform SpawnPointRoot;

        [Header("Spawn Points Configuration")]
        public float SpawnPointRadius = 5.0f;

        public int SpawnRetries = 10;

        [UsedImplicitly]
        private void Awake()
        {
            // Cached in Awake, so components reading RegionMatrix in their own Start find it
            // already set.
            RegionMatrix = GetComponent<MatrixBase>();
        }
    }
}
