/*
 * Static handle to the home-screen camera object, set on Awake and cleared on destroy.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.HomeScreen
{
    [RequireComponent(typeof(Camera))]
    public class HomeScreenCamera : MonoBehaviour
    {
        public static HomeScreenCamera Instance = null;
        public Camera TargetCamera = null;

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            Instance = null;
        }
    }
}
