/*
 * Relays ShakeCamera to the static UICameraController, which must already have run Awake.
 */
using UnityEngine;

public class UICameraEventDispatcher : MonoBehaviour
{
	public void ShakeCamera()
	{
		UICameraController.CameraController.Shake();
	}
}
