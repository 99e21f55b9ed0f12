/*
 * One debug row for a single GIModel. Initialize sets up the base slider and checkbox from a
 * DebugGenericItemType, builds a localized label and parents the row to the container. The icon is
 * loaded on OnEnable, once client services are initialized and no texture is set yet. UpdateIcon
 * picks the source by item type: crates resolve through their asset map, the default case resolves
 * a sprite by id, and the rest load a path through the BundleAssetContainer. Loaded textures go to
 * SetTexture, which scales them down to the preview height. Slider changes write DesiredAmount
 * back into the stored debug item, and Amount reads it from there.
 */
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Business.UI
{
	public class DebugGenericGameItemView : BaseDebugGenericItemView
	{
		/// <summary>
		/// The preview's height before any texture is applied. Loaded icons are scaled down to fit
		/// it.
		/// </summary>
		private float _previewHeight;
		private DebugGenericItemType _debugItem;
		/// <summary>
		/// Created in Initialize with SetTexture as its callback. UpdateIcon loads path-based icons
		/// through it.
		/// </summary>
		private BundleAssetContainer<Texture> _container;

		public override string Id
		{
			get { return this.Item.Id; }
		}

		public override int Amount
		{
			get { return this._debugItem.DesiredAmount; }
		}

		public bool IsSharedModel
		{
			// True only when the item type is Crate.
			get { return this.Item.Type == Core.PepePlatform.Services.GameItem.GameItemType.Crate; }
		}

		public GIModel Item { get; private set; }

		public void OnEnable()
		{
			// Icons are skipped until client services report initialized. A preview that already
			// has a texture is not reloaded on later enables.
			if (!Frictionless.ServiceFactory.Instance.Resolve<Core.PepePlatform.ClientServices>().Initialized)
			{
				return;
			}
			if (this.Preview.texture == null)
			{
				this.UpdateIcon();
			}
		}

		public void Initialize(GIModel pItem, DebugGenericItemType pDebugItem, Transform pContainer)
		{
			this._previewHeight = this.Preview.transform.GetComponent<RectTransform>().sizeDelta.y;
			this._container = new BundleAssetContainer<Texture> { OnAssetLoaded = this.SetTexture };
			this.Initialize(pDebugItem.IsRange, pDebugItem.HasCheckbox, pDebugItem.RangeMin, pDebugItem.RangeMax, pDebugItem.DesiredAmount);

			this._debugItem = pDebugItem;
			this.Item = pItem;

			// Tries the key Name + "_name" first. If the lookup gives back the key itself, it
			// falls back to localizing the plain Name.
			string langId = this.Item.Name + "_name";
			LabelText.text = Frictionless.ServiceFactory.Instance.Resolve<LocalizationService>().Localize(langId);
			if (LabelText.text == langId)
			{
				LabelText.text = Frictionless.ServiceFactory.Instance.Resolve<LocalizationService>().Localize(this.Item.Name);
			}
			// Any final text other than the key gets the raw Name prefixed in small grey. Example:
			// "sword_name" localizing to "Sword" gives a grey "(sword)" line above "Sword".
			if (LabelText.text != langId)
			{
				LabelText.text = "<size=35><color=#AAAAAA>(" + this.Item.Name + ")</color></size>\n" + LabelText.text;
			}
			this.transform.SetParent(pContainer);
			this.transform.localScale = Vector3.one;
			this.UpdateText();
		}

		private void SetTexture(Texture obj)
		{
			if (obj != null)
			{
				this.Preview.texture = obj;
				this.Preview.color = Color.white;
				this.Preview.SetNativeSize();
				Vector2 size = this.Preview.transform.GetComponent<RectTransform>().sizeDelta;
				// No scaling when the native height already fits or is zero, which also avoids
				// dividing by zero.
				if (size.y <= this._previewHeight || size.y <= 0f)
				{
					return;
				}
				// Example: a preview height of 100 and a 256x512 icon give a ratio of about 0.195,
				// so the icon becomes 50x100.
				float ratio = this._previewHeight / size.y;
				this.Preview.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(size.x * ratio, size.y * ratio);
			}
		}

		private void UpdateIcon()
		{
			AssetFacade assetFacade = Frictionless.ServiceFactory.Instance.Resolve<AssetFacade>();
			string path;
			switch (this.Item.Type)
			{
				case Core.PepePlatform.Services.GameItem.GameItemType.Character:
					path = assetFacade.GetCharacterIconPath(this.Item as Core.PepePlatform.Services.GameItem.Model.GICharacter);
					break;
				case Core.PepePlatform.Services.GameItem.GameItemType.CharacterPiece:
					string characterId = ((Core.PepePlatform.Services.GameItem.Model.GICharacterPiece) this.Item).CharacterId;
					// Looks up the owning character by CharacterId. If the result is not a
					// GICharacter, null is passed to GetCharacterIconPath.
					GIModel pieceModel = Frictionless.ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemById(characterId, Core.PepePlatform.Services.GameItem.GameItemType.Unknown);
					Core.PepePlatform.Services.GameItem.Model.GICharacter character = pieceModel as Core.PepePlatform.Services.GameItem.Model.GICharacter;
					path = assetFacade.GetCharacterIconPath(character);
					break;
				case Core.PepePlatform.Services.GameItem.GameItemType.Material:
					path = assetFacade.GetIconPath((Core.PepePlatform.Services.GameItem.Model.GIMaterial) this.Item);
					break;
				case Core.PepePlatform.Services.GameItem.GameItemType.AccountExperience:
				case Core.PepePlatform.Services.GameItem.GameItemType.Experience:
					path = assetFacade.GetXpIconPath();
					break;
				case Core.PepePlatform.Services.GameItem.GameItemType.Crate:
					Core.PepePlatform.Services.GameItem.Model.GICrate giCrate = (Core.PepePlatform.Services.GameItem.Model.GICrate) this.Item;
					// Crates load asynchronously through their asset map, and the sprite's texture
					// goes straight to SetTexture. The early return skips the container.
					assetFacade.GetAssetFromAssetMapByType(giCrate.Name, giCrate.AssetsMap, delegate(IAssetHandle handle)
					{
						Sprite icon = Frictionless.ServiceFactory.Instance.Resolve<AssetFacade>().GetSpriteFromAssetHandle(handle);

						if (icon == null)
						{
							return;
						}
						this.SetTexture(icon.texture);
					}, Core.PepePlatform.Services.GameItem.EAssetType.Icon);
					return;
				default:
					// Other types get a sprite by item id synchronously, and no path is loaded.
					Sprite sprite = assetFacade.GetGameItemSetupIconById(this.Item.Id, AssetFacade.EIconType.Regular);
					if (sprite != null)
					{
						this.SetTexture(sprite.texture);
					}
					return;
			}

			// An empty path loads nothing and leaves the preview unchanged.
			if (!string.IsNullOrEmpty(path))
			{
				this._container.Load(path);
			}
		}

		protected override void OnSliderValueChanged(int value)
		{
			// Amount returns this value.
			this._debugItem.DesiredAmount = value;
		}
	}
}
