/*
 * Gives a region's props a locked look. At Start every MeshRenderer under this object gets
 * LockedMaterial, unless the player already owns the region. On a matching NewRegionMessage, once
 * the message's semaphore allows it, the material taken from the first renderer in Awake is put
 * back. With no LockedMaterial the component removes itself in Awake, and an unknown RegionId
 * throws.
 */
using System;
using System.Collections;
using System.Linq;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Prank.Data;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.CityBuilding
{
	public class RegionPropsMaterial : MonoBehaviour
	{
		public string RegionId;
		public Material LockedMaterial;
		
		private RegionSetup _regionSetup;
		private RegionConfig _regionConfig;
		private MeshRenderer[] _meshRenderers;

		/// <summary>
		/// Only the first renderer's shared material is remembered, and restoring puts that one
		/// material on every renderer.
		/// </summary>
		private Material _originalMaterial;

		[UsedImplicitly]
		private void Awake()
		{
			if (LockedMaterial == null)
			{
				// Destroy(this) removes only this component; the game object and its renderers
				// stay.
				Destroy(this);
				return;
			}

			_regionSetup = RegionSetup.Instance;
			_regionConfig = _regionSetup.GetRegion(RegionId);
			if (_regionConfig == null)
			{
				throw new Exception("RegionPropsMaterialViewModel needs a valid RegionId to work!");
			}

			_meshRenderers = GetComponentsInChildren<MeshRenderer>();
			if (_meshRenderers.Length > 0)
			{
				_originalMaterial = _meshRenderers[0].sharedMaterial;
			}
		}

		private void Start()
		{
			InventoryFacade inventory = ServiceFactory.Instance.Resolve<InventoryFacade>();
			var playerItems = inventory.GetItemsByType(Gameplay.Inventory.Enumerations.EPlayerItemType.Region);
			var exists = playerItems.Any(s => s.ItemId.Equals(RegionId));
			// An owned region keeps the renderers' own materials.
			if (exists)
			{
				return;
			}

			SetMaterial(LockedMaterial);
		}
		
		private void SetMaterial(Material material)
		{
			if (_meshRenderers[0].material == material)
			{
				return;
			}
			// sharedMaterial is assigned, so all renderers use the one given material rather than
			// per-renderer copies.
			for (int i = 0; i < _meshRenderers.Length; i++)
			{
				_meshRenderers[i].sharedMaterial = material;
			}
		}

		[UsedImplicitly]
		private void OnEnable()
		{
			MessageRouter.AddListener<NewRegionMessage>(OnNewRegion);
		}

		[UsedImplicitly]
		private void OnDisable()
		{
			MessageRouter.RemoveListener<NewRegionMessage>(OnNewRegion);
		}

		private void OnNewRegion(NewRegionMessage msg)
		{
			if (!string.Equals(msg.Region.RegionHash, RegionId))
			{
				return;
			}

			StartCoroutine(NewRegionCoroutine(msg.RoutineSemaphore));
		}

		private IEnumerator NewRegionCoroutine(NewRegionMessage.RegionRoutineSemaphore semaphore)
		{
			// Polls once per frame until the semaphore allows the material change.
			while (!semaphore.ChangeMaterial)
			{
				yield return null;
			}
			SetMaterial(_originalMaterial);
		}
	}
}
