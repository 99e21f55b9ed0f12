/*
 * Switches to the camera named by a scene object id, with an optional mirror camera reference that
 * defaults to null.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Camera
{
  public interface ICameraManager
  {
    void SetCamera(string sceneObjectId, GameObject mirrorCameraReference = null);
  }
}
