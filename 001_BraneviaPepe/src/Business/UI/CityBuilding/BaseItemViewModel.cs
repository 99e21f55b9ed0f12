/*
 * Fills a game item's display bindings. SetData resolves the item's icon, model, Tazo, particle
 * and background asset paths through AssetFacade, along with title and description localization
 * keys. OnClicked follows the item's mapped deep link, but only while the component is enabled.
 */
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Business.Manager.DeepLink;
using Branevia.Pepe.Common.Util;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.CityBuilding
{
	public class BaseItemViewModel : ViewModel
	{
		public PropertyBinding<string> Icon;
		public PropertyBinding<string> Model;
		public PropertyBinding<string> Tazo;
		public PropertyBinding<string> Particle;
		public PropertyBinding<string> Background;
		public PropertyBinding<string> Title;
		public PropertyBinding<string> Description;

		protected GIBaseItem _baseItem;

		/// <summary>
		/// Anything that is not a GIBaseItem sets _baseItem to null and leaves the bindings
		/// untouched.
		/// </summary>
		public override void SetData(object data)
		{
			_baseItem = data as GIBaseItem;
			if (_baseItem == null)
			{
				return;
			}

			AssetFacade assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();
			Icon.Value = assetFacade.GetMappedAssetUnityPath(_baseItem, EAssetType.Icon);
			Model.Value = assetFacade.GetMappedAssetUnityPath(_baseItem, EAssetType.Model);
			Tazo.Value = assetFacade.GetMappedAssetUnityPath(_baseItem, EAssetType.Tazo);
			Particle.Value = assetFacade.GetMappedAssetUnityPath(_baseItem, EAssetType.Particle);
			Background.Value = assetFacade.GetMappedAssetUnityPath(_baseItem, EAssetType.Background);
			Title.Value = GetLocalizationKey(assetFacade, _baseItem, "TITLE", EAssetType.TitleKey);
			Description.Value = GetLocalizationKey(assetFacade, _baseItem, "DESCRIPTION", EAssetType.DescriptionKey);
		}

		public void OnClicked()
		{
			if (!enabled)
			{
				return;
			}
			HandleClick();
		}

		/// <summary>
		/// Virtual so subclasses can replace the click behaviour. Returns false when the item maps
		/// no non-empty deep link, and true after opening one. OnClicked ignores the result.
		/// </summary>
		protected virtual bool HandleClick()
		{
			string deeplink = ServiceFactory.Instance.Resolve<AssetFacade>().GetMappedAssetUnityPath(_baseItem, EAssetType.DeepLink);

			if (string.IsNullOrEmpty(deeplink))
			{
				return false;
			}

			DeepLinkManager.Instance.OpenInternalLink(deeplink, false);

			return true;
		}

		/// <summary>
		/// Passes the item to LocalizationFacade twice over: once as ILocalizableItem (null when it
		/// does not implement the interface) and once as GIBaseItem. It also passes the key type
		/// "TITLE" or "DESCRIPTION" with the matching asset type.
		/// </summary>
		private static string GetLocalizationKey(AssetFacade assetFacade, GIBaseItem gameItem, string keyType, EAssetType assetType)
		{
			ILocalizableItem localizableItem = gameItem as ILocalizableItem;
			return LocalizationFacade.GetLocalizationKey(localizableItem, keyType, assetFacade, gameItem, assetType);
		}
	}
}
