/*
 * Shows floating prize icons over a city building whenever a CharacterRewardDropMessage arrives.
 * Each drop takes an item from one of three pools: normal, rare for special drops, or character
 * pieces when that prefab is set. The item is marked Busy, given the reward and added to an active
 * list. Update projects each active item's linked world position onto the canvas and scales it
 * from the clamped camera zoom and pitch. LateUpdate hands items whose State became Free back to a
 * pool chosen by name. Listeners exist only while enabled.
 */
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.CityBuilding;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Events;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Common;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;
using Branevia.Util;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;

namespace Branevia.Pepe.Business.UI.CityPrizes
{	
	public class CityPrizeGenericViewModel : ViewModel 
	{
		[SerializeField, UsedImplicitly, Header("Prize Config")] private GameObject _itemPrefab;
		[SerializeField, UsedImplicitly, Header("Rare Prize Config")] private GameObject _rareItemPrefab;
		[SerializeField, UsedImplicitly, Header("Prize CharPiece")] private GameObject _characterPiecePrefab;
		/// <summary>
		/// Each size is passed to the matching ObjectPool constructor.
		/// </summary>
		[SerializeField] private int _poolSize = 10;
		[SerializeField] private int _rarePoolSize = 10;
		[SerializeField] private int _charpiecePoolSize = 10;
		[SerializeField, UsedImplicitly, Header("Prizes Config")] private Vector3 _prizeBuildingOffSet;
		/// <summary>
		/// Multiplies the projected canvas position. For example, (100, 40) becomes (105, 42).
		/// </summary>
		[SerializeField] private float _sideMoveOffSet = 1.05f;
		[SerializeField] private float _defaulIconProportion = 0.75f;
		[SerializeField] private float _cameraAngleScaleFix = 80;
		[SerializeField] private float _minCamIconZoom = 0.2f;
		[SerializeField] private float _maxCamIconZoom = 1f;

		private List<CityPrizeGenericItemViewModel> _activePrizes;
		private ObjectPool<CityPrizeGenericItemViewModel> _prizePool;
		private ObjectPool<CityPrizeGenericItemViewModel> _rarePrizePool;
		private ObjectPool<CityPrizeGenericItemViewModel> _characterPool;
		private GameItemFacade _gameItemFacade;
		private CityFacade _cityFacade;
		private float _cameraZoom;
		private Quaternion _cameraRotation;
		private WorldToCanvasPosition _WtC;
		private RectTransform _canvasRect;
		private bool _initialized;

		[UsedImplicitly]
		private void Start()
		{
			// Pools are built in OnEnable, which Unity runs before Start on first activation.
			// _canvasRect stays null when there is no parent Canvas.
			_WtC = new WorldToCanvasPosition();
			var canvas=GetComponentInParent<Canvas>();
			if(canvas !=null)
				_canvasRect = canvas.gameObject.GetComponent<RectTransform>();
			_gameItemFacade = ServiceFactory.Instance.Resolve<GameItemFacade>();
			_cityFacade = ServiceFactory.Instance.Resolve<CityFacade>();
		}

		[UsedImplicitly]
		private void OnEnable()
		{
			Initialize();
			MessageRouter.AddListener<CharacterRewardDropMessage>(SetCollectPrize);
			MessageRouter.AddListener<EventCameraUpdate>(OnCameraUpdate);
		}

		private void Initialize()
		{
			if(!_initialized)
			{
				_initialized = true;
				_activePrizes = new List<CityPrizeGenericItemViewModel>();
				// Each factory instantiates one prefab. Fetch activates the item and recycle
				// deactivates it.
				_prizePool = new ObjectPool<CityPrizeGenericItemViewModel>(() => { return CreatePoolItem(_itemPrefab); }, FetchPoolItem, RecyclePoolItem, _poolSize);
				_rarePrizePool = new ObjectPool<CityPrizeGenericItemViewModel>(() => { return CreatePoolItem(_rareItemPrefab); }, FetchPoolItem, RecyclePoolItem, _rarePoolSize);

				// The character pool exists only when its prefab is assigned. SetCollectPrize and
				// LateUpdate check the prefab before touching this pool.
				if(_characterPiecePrefab != null)
				{
					_characterPool = new ObjectPool<CityPrizeGenericItemViewModel>
					(() => { return CreatePoolItem(_characterPiecePrefab); }, FetchPoolItem, RecyclePoolItem, _charpiecePoolSize);
				}
			}
		}

		[UsedImplicitly]
		private void OnDisable()
		{
			// Clearing forgets the active items without returning them to their pools.
			_activePrizes.Clear();
			MessageRouter.RemoveListener<CharacterRewardDropMessage>(SetCollectPrize);
			MessageRouter.RemoveListener<EventCameraUpdate>(OnCameraUpdate);
		}

		[UsedImplicitly]
		private void Update()
		{
			// The count can be cached because UpdatePrizePos never changes the list.
			var prizesCount = _activePrizes.Count;
			for(var i = 0; i < prizesCount; i++)
			{
				UpdatePrizePos(_activePrizes[i]);
			}
		}

		[UsedImplicitly]
		private void LateUpdate()
		{
			for(var i = 0; i < _activePrizes.Count; i++)
			{
				var item = _activePrizes[i];
				if(item.State == GenericPrizeState.Free)
				{
					// The pool is chosen by prefab name inside the instance name, which is the
					// prefab name plus "(Clone)_pooled". Rare is tested first. For example, with
					// prefabs "Prize" and "PrizeRare", the instance "PrizeRare(Clone)_pooled"
					// contains both names. A Free item matching no prefab is removed from the list
					// without recycling.
					if(item.name.Contains(_rareItemPrefab.name))
					{
						_rarePrizePool.RecycleInstance(item);
					}
					else if(item.name.Contains(_itemPrefab.name))
					{
						_prizePool.RecycleInstance(item);
					}
					else if(_characterPiecePrefab != null && item.name.Contains(_characterPiecePrefab.name))
					{
						_characterPool.RecycleInstance(item);
					}

					// Decrementing the index re-checks the element that shifted into the removed
					// slot.
					_activePrizes.RemoveAt(i--);
				}
			}
		}

		private CityPrizeGenericItemViewModel CreatePoolItem(GameObject prefab)
		{
			var item = Instantiate(prefab);
			item.gameObject.name += "_pooled";
			var poolItem = item.GetComponent<CityPrizeGenericItemViewModel>();
			poolItem.State = GenericPrizeState.Free;
			// Parenting under this canvas object lets UpdatePrizePos set a canvas-local position.
			// The scale is reset because SetParent keeps world scale by default.
			item.transform.SetParent(transform);
			item.transform.localScale = new Vector3(1f, 1f, 1f);
			return poolItem;
		}

		private void FetchPoolItem(CityPrizeGenericItemViewModel item)
		{
			item.gameObject.SetActive(true);
		}

		private void RecyclePoolItem(CityPrizeGenericItemViewModel item)
		{
			item.gameObject.SetActive(false);
		}

		private void SetCollectPrize(CharacterRewardDropMessage evt)
		{
			// The prize anchor is the position of the city entity found by the message's
			// CharacterId.
			var buildingEntity = _cityFacade.GetEntity(evt.CharacterId);
			var position = new Vector3(buildingEntity.transform.position.x, buildingEntity.transform.position.y,buildingEntity.transform.position.z);

			for(var i = 0; i < evt.Drops.Count; i++)
			{
				var addedToPool = false;
				var reward = evt.Drops[i];
				var item = _gameItemFacade.GetGameItemById(reward.ItemId);
				if(item != null)
				{
					// Character pieces go to the character pool, or are skipped when no prefab is
					// set. Every other drop, including ids that resolve to no item, uses the rare
					// pool if it is a special drop and the normal pool otherwise.
					if(item.Type == GameItemType.CharacterPiece)
					{
						if(_characterPiecePrefab == null)
							continue;
						addedToPool = true;
						SetupPoolItem(_characterPool.FetchInstance(), position, reward);
					}
				}

				if(!addedToPool) {SetupPoolItem(reward.IsSpecialDrop ? _rarePrizePool.FetchInstance() : _prizePool.FetchInstance(), position, reward);}
			}
		}

		private void SetupPoolItem(CityPrizeGenericItemViewModel poolItem, Vector3 position, GIItemDropEntity reward)
		{
			// Marked Busy before SetReward so LateUpdate does not recycle the item this frame.
			poolItem.State = GenericPrizeState.Busy;
			poolItem.LinkedPosition = position;
			poolItem.SetReward(reward);
			_activePrizes.Add(poolItem);
		}

		private void UpdatePrizePos(CityPrizeGenericItemViewModel vm)
		{
			// Without a TouchCamera the position is left unchanged, but the scale below is still
			// applied.
			if(TouchCamera.TouchCameraInst != null)
			{
				var position = new Vector3(vm.LinkedPosition.x, vm.LinkedPosition.y, vm.LinkedPosition.z);
				var canvasPos = _WtC.ConvertWorldToCanvasPosition(_canvasRect, TouchCamera.TouchCameraInst.TargetCamera, position);
				canvasPos = new Vector2(canvasPos.x * _sideMoveOffSet, canvasPos.y * _sideMoveOffSet);
				vm.gameObject.transform.localPosition = canvasPos;
			}

			// With the defaults, zoom 0.2 and no pitch give 0.75 - 0.2 - 0 = 0.55. At 20° pitch,
			// 0.25 more is subtracted, giving 0.3.
			var scale = _defaulIconProportion - _cameraZoom - (_cameraRotation.eulerAngles.x / _cameraAngleScaleFix);
			vm.gameObject.transform.localScale = new Vector3(scale, scale, scale);
		}

		private void OnCameraUpdate(EventCameraUpdate evt)
		{
			// Clamps zoom into [0.2, 1] by default. For example, 1.5 becomes 1 and 0.1 becomes
			// 0.2.
			_cameraZoom = Mathf.Min(Mathf.Max(evt.Zoom, _minCamIconZoom), _maxCamIconZoom);
			_cameraRotation = evt.Rotation;
		}
	}
}
