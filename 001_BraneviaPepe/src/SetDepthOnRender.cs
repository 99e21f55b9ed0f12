/*
 * Just before this camera culls, and while it is enabled, sets another camera's depth to a
 * configured value.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Camera))]
public class SetDepthOnRender : MonoBehaviour
{
	private Camera _cameraRef;

	[SerializeField]
	private Camera _targetCamera;
	[SerializeField]
	private float _targetDepth;

	private void OnEnable()
	{
		_cameraRef = GetComponent<Camera>();
	}

	private void OnPreCull()
	{
		if(_cameraRef.enabled)
			_targetCamera.depth = _targetDepth;
	}
}
