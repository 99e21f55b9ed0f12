/*
 * Assigns the home screen camera as this canvas's world camera on Start, and leaves it unchanged
 * when no such camera instance exists.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.HomeScreen.Carousel
{
    [RequireComponent(typeof(Canvas))]
    public class HomeCanvasSetup : MonoBehaviour
    {
        private void Start()
        {
            if (HomeScreenCamera.Instance != null)
                GetComponent<Canvas>().worldCamera = HomeScreenCamera.Instance.TargetCamera;
        }
    }
}
