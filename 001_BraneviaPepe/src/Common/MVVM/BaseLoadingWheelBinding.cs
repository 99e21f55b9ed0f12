/*
 * Shows and hides a loading-wheel prefab under this object, and toggles linked GameObjects and
 * MonoBehaviours to match. The prefab is loaded from Resources asynchronously the first time the
 * wheel is asked for, and an update listener polls that request until it finishes. The requested
 * state is stored in _isLoading, so it can be applied once the wheel instance exists.
 */
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Util;
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM
{
	public abstract class BaseLoadingWheelBinding : Binding
	{
		[SerializeField] private GameObject[] _gameObjsListHideWithLoadingWheel;
		[SerializeField] private GameObject[] _gameObjsListShowWithLoadingWheel;
		[SerializeField] protected List<MonoBehaviour> _monoBehavioursToHideWithLoadingWheel;
		[SerializeField] private string _loadingWheelPrefabName = "LoadingWheelSmall";

		[SerializeField] private GameObject _cachedLoadingWheel;
		protected bool _destroyed;
		protected bool _isLoading;
		private ResourceRequest _asyncLoad;

		private readonly Vector3 _localScale = Vector3.one;
		/// <summary>
		/// Subclasses override this to size the instantiated wheel; the default is unit scale.
		/// </summary>
		protected virtual Vector3 LoadingWheelLocalScale { get { return _localScale; } }

		private GameObject _loadingWheel
		{
			get
			{
				// Reading this property starts the Resources load only while no wheel is cached
				// and no request is pending; it returns null until the load completes.
				if (_cachedLoadingWheel == null && _asyncLoad == null)
				{
					EventProxy.OnUpdate.AddListener(CheckLoadingWheel);
					_asyncLoad = Resources.LoadAsync<GameObject>(_loadingWheelPrefabName);
				}
				return _cachedLoadingWheel;
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			_destroyed = true;
		}

		public void CheckLoadingWheel()
		{
			// Called each update while registered; once the request is done it unregisters and
			// skips instantiation if this component was destroyed meanwhile.
			if (!_asyncLoad.isDone)
				return;

			EventProxy.OnUpdate.RemoveListener(CheckLoadingWheel);

			if (_destroyed)
				return;

			var prefab = (GameObject)_asyncLoad.asset;
			_cachedLoadingWheel = Instantiate(prefab, transform);
			_cachedLoadingWheel.transform.localPosition = Vector3.zero;
			_cachedLoadingWheel.transform.localScale = LoadingWheelLocalScale;

			var rectTransform = _cachedLoadingWheel.transform as RectTransform;
			if (rectTransform != null)
				rectTransform.anchoredPosition = Vector2.zero;

			// Applies the last requested state, since calls made before the wheel existed only
			// recorded it.
			LoadingWheelSetActive(_isLoading);
		}

		protected void LoadingWheelSetActive(bool active)
		{
			_isLoading = active;
			if (_loadingWheel == null)
				return;

			if (_destroyed)
				return;

			_loadingWheel.SetActive(active);
			if (_gameObjsListHideWithLoadingWheel != null)
				for (var i = 0; i < _gameObjsListHideWithLoadingWheel.Length; i++)
				{
					var go = _gameObjsListHideWithLoadingWheel[i];
					if ((object)go == null) continue;
					go.SetActive(!active);
				}
			if (_monoBehavioursToHideWithLoadingWheel != null)
				for (var i = 0; i < _monoBehavioursToHideWithLoadingWheel.Count; i++)
					_monoBehavioursToHideWithLoadingWheel[i].enabled = !active;

			if (_gameObjsListShowWithLoadingWheel != null)
				for (var i = 0; i < _gameObjsListShowWithLoadingWheel.Length; i++)
				{
					var go = _gameObjsListShowWithLoadingWheel[i];
					if ((object)go == null) continue;
					go.SetActive(active);
				}
		}
	}
}
