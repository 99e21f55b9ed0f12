/*
 * Carries a world position for the home screen camera to center on.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.HomeScreen
{
    public struct CentralizeCameraMessage
    {
        public Vector3 WorldPos;
    }
}
