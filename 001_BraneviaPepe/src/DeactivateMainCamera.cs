/*
 * Finds the object tagged MainCamera on enable and sets it active or inactive from enableCamera.
 * Update reapplies this only when the flag differs from the last applied value.
 */
using UnityEngine;

public class DeactivateMainCamera : MonoBehaviour
{
	public bool enableCamera = true;

	/// <summary>
	/// Last value applied to the camera object, compared with enableCamera each frame.
	/// </summary>
	private bool _enableCamera;
	private GameObject _cameraObject;
	private bool _running;

	private void OnEnable()
  {
		_cameraObject = GameObject.FindWithTag("MainCamera");
		if (_cameraObject == null)
    {
			// With no tagged camera, Update stays idle until the component is enabled again.
			_running = false;
			return;
		}

		_running = true;
		UpdateCamera();
	}

	private void Update()
  {
		if (!_running || _enableCamera == enableCamera)
    {
			return;
		}

		UpdateCamera();
	}

	private void UpdateCamera()
  {
		if (_cameraObject == null)
    {
			_running = false;
			return;
		}

		_enableCamera = enableCamera;
		_cameraObject.SetActive(_enableCamera);
	}
}
