/*
 * Sets the camera from a scene object id, with an optional mirror camera reference. It also shakes
 * the stage camera using a preset.
 */
using UnityEngine;

using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.CameraView;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.CameraView
{
    public interface ICameraManager
    {
        void SetCamera(string sceneObjectId, GameObject mirrorCameraReference = null);
        void ShakeStageCamera(ShakePresetData preset);
    }
}
