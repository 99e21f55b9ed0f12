/*
 * Draws the main camera's view volume as an editor gizmo at this object's position and rotation: a
 * wire box for orthographic cameras and a frustum otherwise.
 */
using UnityEngine;
using MovementEffects;

//Debug.DrawFrustum, available for devs to check in the Editor including the frustum.
[RequireComponent(typeof(Camera))]
public class CameraFrustumGizmo : MonoBehaviour
{
    public virtual void OnDrawGizmos()
    {
        var previousMatrix = Gizmos.matrix;
        Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one);

        var cam = Camera.main;

        if (cam.orthographic)
        {
            // The box depth spans from near to far and is centred halfway; for example, near 0.3
            // and far 100 give a depth of 99.7 centred at z 50.15.
            var spread = cam.farClipPlane - cam.nearClipPlane;
            var center = (cam.farClipPlane + cam.nearClipPlane) * 0.5f;
            Gizmos.DrawWireCube(new Vector3(0, 0, center), new Vector3(cam.orthographicSize * 2 * cam.aspect, cam.orthographicSize * 2, spread));
        }
        else
        {
            Gizmos.DrawFrustum(Vector3.zero, cam.fieldOfView, cam.farClipPlane, cam.nearClipPlane, cam.aspect);
        }
        Gizmos.matrix = previousMatrix;
    }
}
