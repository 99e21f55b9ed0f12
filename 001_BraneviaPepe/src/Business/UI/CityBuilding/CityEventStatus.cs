/*
 * Places floating status icons over city objects on a canvas. While shown, it first replays the
 * facade's active notifications and then listens for status messages, which add, remove or clear
 * entries keyed by notification id; each entry pairs a world anchor with a pooled icon. Camera
 * update messages store a clamped zoom and the camera rotation, and Update uses both every frame
 * to place each icon above its anchor and to scale it. Hiding unsubscribes and sends every icon
 * back to the pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Events;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util;
using Branevia.Messaging;
using Branevia.Util;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.CityBuilding
{
	public class CityEventStatus : ViewModel
	{
		[SerializeField] private float _missionBarOffSet = 3.0f;
		[SerializeField] private float _sideMoveOffSet = 1.05f;
		[SerializeField] private float _defaulIconProportion = 0.75f;
		[SerializeField] private float _cameraAngleScaleFix = 70.0f;
		[UnityEngine.SerializeField, UsedImplicitly] private Transform _statusPrefab;
		/// <summary>
		/// Notification id to a pair whose Key is the world anchor to follow and whose Value is the
		/// icon component shown on the canvas.
		/// </summary>
		private readonly Dictionary<string, KeyValuePair<Transform, CityEventStatusItem>> _notifications = new Dictionary<string, KeyValuePair<Transform, CityEventStatusItem>>();
		private float _cameraZoom;
		[SerializeField] private float _minCamIconZoom = 0.2f;
		[SerializeField] private float _maxCamIconZoom = 1.0f;
		private Quaternion _cameraRotation;
		private WorldToCanvasPosition _world2Canvas;
		private RectTransform _canvasRect;
		private CityFacade _cityFacade;
		private ObjectPool<Transform> _notificationPool;
		public PropertyBinding<bool> TutorialGreenCheckBoxMissionCollect;

		/// <summary>
		/// Live view of the dictionary's values, fetched once in Awake, so Update walks the current
		/// entries each frame.
		/// </summary>
		private Dictionary<string, KeyValuePair<Transform, CityEventStatusItem>>.ValueCollection _notificationValues;

		public CityEventStatus() { }

		protected override void Awake()
		{
			base.Awake();
			_world2Canvas = new WorldToCanvasPosition();
			Canvas parentCanvas = GetComponentInParent<Canvas>();
			if (parentCanvas != null)
			{
				_canvasRect = parentCanvas.gameObject.GetComponent<RectTransform>();
			}
			// The template is hidden so it never shows itself; pooled copies are cloned under the
			// same parent, switched on when fetched and off when recycled.
			_statusPrefab.gameObject.SetActive(false);
			_cityFacade = ServiceFactory.Instance.Resolve<CityFacade>();
			_notificationValues = _notifications.Values;
			_notificationPool = new ObjectPool<Transform>(() =>
			{
				Transform tr = Instantiate(_statusPrefab, _statusPrefab.parent);
				tr.gameObject.name += "_pooled";
				return tr;
			}, instance =>
			{
				instance.gameObject.SetActive(true);
			}, instance =>
			{
				instance.gameObject.SetActive(false);
			}, 10);
		}

		public override void OnShow()
		{
			base.OnShow();
			// Existing notifications are replayed before subscribing, so icons for events raised
			// before the view was shown appear too.
			foreach (var msg in _cityFacade.ActiveNotifications)
			{
				OnCityEventStatusMessageReceived(msg);
			}
			MessageRouter.AddListener<CityEventStatusMessage>(OnCityEventStatusMessageReceived);
			MessageRouter.AddListener<EventCameraUpdate>(OnCameraUpdateRecevied);
		}

		public override void OnHide()
		{
			MessageRouter.RemoveListener<CityEventStatusMessage>(OnCityEventStatusMessageReceived);
			MessageRouter.RemoveListener<EventCameraUpdate>(OnCameraUpdateRecevied);
			// Every icon goes back to the pool on hide; the next OnShow rebuilds them from the
			// facade's active list.
			RemoveAllNotifications();
			base.OnHide();
		}

		private void OnCameraUpdateRecevied(EventCameraUpdate evt)
		{
			// The zoom is clamped into the serialized range; with the defaults 1.4 becomes 1.0 and
			// 0.1 becomes 0.2.
			_cameraZoom = Mathf.Min(Mathf.Max(evt.Zoom, _minCamIconZoom), _maxCamIconZoom);
			_cameraRotation = evt.Rotation;
		}

		private void RemoveNotification(string notificationId)
		{
			KeyValuePair<Transform, CityEventStatusItem> notification;
			if (_notifications.TryGetValue(notificationId, out notification))
			{
				if (notification.Value != null)
				{
					_notificationPool.RecycleInstance(notification.Value.transform);
				}
				_notifications.Remove(notificationId);
			}
		}

		private void RemoveAllNotifications()
		{
			// The count is taken once because each call shrinks the dictionary; removing the first
			// key that many times empties it.
			for (int i = _notifications.Count, l = 0; l < i; l++)
			{
				RemoveNotification(_notifications.Keys.First());
			}
		}

		private void OnCityEventStatusMessageReceived(CityEventStatusMessage obj)
		{
			switch (obj.Action)
			{
				case ECityEventAction.AddNotification:
					// Removing first lets a repeated id replace its old icon instead of making
					// Dictionary.Add throw on a duplicate key.
					RemoveNotification(obj.Id);
					Transform tr = _notificationPool.FetchInstance();
					CityEventStatusItem item = tr.GetComponent<CityEventStatusItem>();
					if (item != null)
					{
						_notifications.Add(obj.Id, new KeyValuePair<Transform, CityEventStatusItem>(obj.Anchor, item));
						item.SetData(obj);
						item.OnShow();
					}
					break;
				case ECityEventAction.RemoveNotification:
					RemoveNotification(obj.Id);
					break;
				case ECityEventAction.ClearNotifications:
					RemoveAllNotifications();
					break;
			}
		}

		[UsedImplicitly]
		private void Update()
		{
			Camera mainCamera = Camera.main;
			if (mainCamera == null)
			{
				return;
			}
			foreach (var notification in _notificationValues)
			{
				// Height above the anchor grows with the square of the zoom: zoom 0.5 gives 3.0 +
				// 0.25 = 3.25 world units with the defaults.
				float offset = _missionBarOffSet + GetCurve(_cameraZoom, 0f, 1f, 1f);
				Vector3 markerPosition3D = notification.Key.position + new Vector3(0f, offset, 0f);
				Vector2 markerPosition = _world2Canvas.ConvertWorldToCanvasPosition(_canvasRect, mainCamera, markerPosition3D);
				markerPosition = new Vector2(markerPosition.x * _sideMoveOffSet, markerPosition.y * _sideMoveOffSet);
				notification.Value.gameObject.transform.localPosition = markerPosition;
				// Scale shrinks as zoom and camera pitch grow: 0.75 - 0.2 - 35 / 70 gives 0.05 for
				// zoom 0.2 and a 35 degree pitch.
				float finalZonm = (_defaulIconProportion - _cameraZoom - _cameraRotation.eulerAngles.x / _cameraAngleScaleFix);
				notification.Value.gameObject.transform.localScale = new Vector3(finalZonm, finalZonm, finalZonm);
			}
		}

		/// <summary>
		/// Quadratic ease-in, c * (t / d)^2 + b; with b = 0, c = 1 and d = 1 it returns t squared.
		/// </summary>
		private static float GetCurve(float t, float b, float c, float d)
		{
			t /= d;
			return c * t * t + b;
		}
	}
}
