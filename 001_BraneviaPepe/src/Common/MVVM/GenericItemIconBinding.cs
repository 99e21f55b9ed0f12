/*
 * Shows the icon for a bound game item on this object's Image or RawImage. Depending on the item
 * type, SetValue hands an icon path or null to the base binding, loads a crate or leaderboard icon
 * itself through a callback, or puts a setup sprite straight on the Image. _requestId counts calls
 * so a callback from an older request is ignored. _cachedSprite keeps a directly set sprite so
 * SetAsset without a texture shows it instead of clearing.
 */
using System;
using Branevia.Pepe.Business.UI;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.DownloadableAsset;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM.Attributes;
using Branevia.Pepe.Common.MVVM.Bindings;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Common.AssetBundleSystem;
using Frictionless;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Common.MVVM
{
	[BindingTypes(typeof(GIModel))]
	public class GenericItemIconBinding : BaseBundleGraphicBinding<Texture2D>
	{
		public bool SetNativeSize;
		
		public bool AutoAddRelativePositionAsUv1 = true;

		/// <summary>
		/// Sprite shown without a texture (setup or leaderboard icon); reset at the start of every
		/// SetValue.
		/// </summary>
		private Sprite _cachedSprite;

		/// <summary>
		/// Incremented by every SetValue; each load callback compares it with the value it
		/// captured.
		/// </summary>
		private int _requestId;

		public GenericItemIconBinding()
		{
		}

		protected override void SetValue(object val)
		{
			_cachedSprite = null;
			_requestId++;
			var requestId = _requestId;
			// Anything that is not a GIBaseItem, null included, clears the icon through the base
			// binding.
			var item = val as GIBaseItem;
			if (item == null)
			{
				base.SetValue(null);
				return;
			}

			var assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();
            var gameItemFacade = ServiceFactory.Instance.Resolve<GameItemFacade>();
			var image = GetComponent<Image>();
			if (image != null)
			{
				// Clears the old sprite so it does not show while the new icon resolves.
				image.sprite = null;
			}

			var graphic = GetComponent<Graphic>();

			// The component is added only when the object does not have one yet.
			if (AutoAddRelativePositionAsUv1 && !GetComponent<RelativePositionAsUV1>())
			{
				gameObject.AddComponent<RelativePositionAsUV1>();
			}

			// Only a graphic on its default material or on the material icon's gets changed, so a
			// material set by hand is kept.
			if (graphic != null && (graphic.material == graphic.defaultMaterial || graphic.material == Resources.Load<Material>("material_icon_material")))
			{
				// Material items get the material icon material; other types get null, which puts
				// the graphic back on its default material.
				graphic.material = item.Type == GameItemType.Material? Resources.Load<Material>("material_icon_material") : null;
			}

			switch (item.Type)
			{
				case GameItemType.Character:
				{
					
					base.SetValue(assetFacade.GetCharacterIconPath(item as GICharacter));
					break;
				}

				case GameItemType.CharacterPiece:
				{
					// A character piece shows the icon of the character it belongs to, looked up
					// by its CharacterId.
					var gi = (GICharacterPiece) item;
					var charId = gi.CharacterId;
					var character = gameItemFacade.GetGameItemById(charId) as GICharacter;
					base.SetValue(assetFacade.GetCharacterIconPath(character));
					break;
				}
                    
				case GameItemType.Material:
				{
					base.SetValue(assetFacade.GetIconPath(item));
					break;
				}

				case GameItemType.Experience:
				// Both experience types share one icon.
				case GameItemType.AccountExperience:
				{
					base.SetValue(assetFacade.GetXpIconPath());
					break;
				}

				case GameItemType.Crate:
				{
					// The image is hidden and the loading wheel shown until the crate icon
					// arrives; without an Image nothing is loaded.
					base.SetValue(null);
					if (image != null)
					{
						image.enabled = false;
                        LoadingWheelSetActive(true);
						var crate = (GICrate) item;

						assetFacade.GetAssetFromAssetMapByType(crate.Name, crate.AssetsMap, (AssetBundleSystem.IAssetHandle handle) => { if (requestId == _requestId) ShowCrateAsset(image, handle); }, EAssetType.Icon);
					}
					break;
				}

				case GameItemType.PlayerTitle:
				{
					base.SetValue(assetFacade.GetMappedAssetUnityPath(item.Name, item.AssetsMap, EAssetType.Icon));
					break;
				}

				case GameItemType.LeaderboardPoint:
				{
					base.SetValue(null);
					if (image != null)
					{
						image.enabled = false;
                        LoadingWheelSetActive(true);
						var leaderboardPoint = (GILeaderboardPoint) item;
						// Loads the icon from the item's Icon entry in AssetsMap. As in the crate
						// case, the result is applied only if no newer SetValue has run.
						DownloadableAssetSystem.Instance.LoadAsset(leaderboardPoint.AssetsMap[EAssetType.Icon], DownloadableAssetConversion.ToTexture2D, (IDownloadableAsset<Texture2D> handle) => { if (requestId == _requestId) ShowLeaderboardPoint(image, handle); });
					}
					break;
				}
				
				default:
				{
					base.SetValue(null);
					if (image != null)
					{
						// Other types show the setup sprite for the item id directly; it is cached
						// so a later SetAsset(null) keeps it.
						_cachedSprite = assetFacade.GetGameItemSetupIconById(item.Id);
						image.sprite = _cachedSprite;
						image.enabled = true;
					}
					break;
				}
			}
		}

		private void ShowCrateAsset(Image image, AssetBundleSystem.IAssetHandle obj)
		{
			var assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();
			var crateSprite = assetFacade.GetSpriteFromAssetHandle(obj);
			
			// The sprite from the bundle handle goes through SafeLoadCrateSprite before it is
			// shown, then the loading wheel is hidden.
			image.sprite = assetFacade.SafeLoadCrateSprite(crateSprite);
			image.enabled = true;
            LoadingWheelSetActive(false);
		}
		
		private void ShowLeaderboardPoint(Image image, IDownloadableAsset<Texture2D> obj)
		{
			// The sprite built from the downloaded texture is cached like the setup sprite in the
			// default case.
			_cachedSprite = SpriteHelper.CreateSprite(obj.Asset);
			image.sprite = _cachedSprite;
			image.enabled = true;
			LoadingWheelSetActive(false);
		}


		protected override void SetAsset(UnityEngine.Texture2D texture)
		{
			// Both targets are emptied only when there is neither a texture nor a cached sprite to
			// show.
			if(texture == null && _cachedSprite == null) CleanImages();
			var rawImage = GetComponent<RawImage>();
			if (rawImage != null)
			{
				rawImage.texture = texture;
			}
			var image = GetComponent<Image>();
			if(image!= null)
			{
				// Without a texture the cached sprite is used; otherwise a new sprite covering the
				// whole texture, pivoted at its centre, is created.
				if (texture == null) image.sprite = _cachedSprite;
				else image.sprite = UnityEngine.Sprite.Create(texture, new UnityEngine.Rect(0, 0, texture.width, texture.height), new UnityEngine.Vector2(0.5f, 0.5f));
				if (SetNativeSize)
				{
					image.SetNativeSize();
				}

			}
		}

		/// <summary>
		/// Empties the RawImage texture and the Image sprite, whichever exist.
		/// </summary>
		private void CleanImages()
		{
			var rawImage = GetComponent<RawImage>();
			if (rawImage != null)
			{
				rawImage.texture = null;
			}
			var image = GetComponent<Image>();
			if (image!= null)
			{
				image.sprite = null;
			}
		}
	}
}
