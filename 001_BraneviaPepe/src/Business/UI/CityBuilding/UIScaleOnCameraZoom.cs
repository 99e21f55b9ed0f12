/*
 * Rescales its GameObject every frame from the latest EventCameraUpdate. Zoom is clamped to the
 * min/max range and, with camera pitch, is subtracted from a base proportion. It listens only
 * while enabled. Each enable resets zoom to the maximum and rotation to identity until a camera
 * update arrives.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.CityBuilding;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Events;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.CityBuilding
{
	public class UIScaleOnCameraZoom : MonoBehaviour 
	{
		[SerializeField] private float _defaulIconProportion = 1.8f;

		[SerializeField] private float _cameraAngleScaleFix = 70;

		[SerializeField] private float _minCamIconZoom = 0.2f;
		[SerializeField] private float _maxCamIconZoom = 0.6f;

		private float _cameraZoom;
		private Quaternion _cameraRotation;

		[UsedImplicitly]
		private void OnEnable()
		{
			_cameraZoom = _maxCamIconZoom;
			_cameraRotation = Quaternion.identity;

			MessageRouter.AddListener<EventCameraUpdate>(OnCameraUpdate);
		}

		[UsedImplicitly]
		private void OnDisable()
		{
			MessageRouter.RemoveListener<EventCameraUpdate>(OnCameraUpdate);
		}

		private void OnCameraUpdate(EventCameraUpdate msg)
		{
			// Clamps zoom into [_minCamIconZoom, _maxCamIconZoom]. For example, 0.05 becomes 0.2
			// and 0.9 becomes 0.6.
			_cameraZoom = Mathf.Min(Mathf.Max(msg.Zoom, _minCamIconZoom), _maxCamIconZoom);
			_cameraRotation = msg.Rotation;
		}

		[UsedImplicitly]
		private void Update()
		{
			// With the defaults, zoom 0.6 and no pitch give 1.8 - 0.6 - 0 = 1.2. Zoom 0.2 at 35°
			// pitch gives 1.8 - 0.2 - 0.5 = 1.1. eulerAngles.x lies in [0, 360).
			var scale = _defaulIconProportion - _cameraZoom - (_cameraRotation.eulerAngles.x / _cameraAngleScaleFix);
			transform.localScale = new Vector3(scale, scale, scale);
		}
	}
}
