/*
 * Shows a reward's icon in an Image, choosing the source by game item type. Bundle paths go
 * through the base bundle loader and come back via SetAsset, leaderboard points download on their
 * own behind a loading wheel, and other types take a setup icon directly. A version counter shared
 * by SetValue and the download callback lets only the latest request update the image.
 */
using Branevia.Pepe.Business.UI;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.DownloadableAsset;
using Branevia.Pepe.Common.MVVM.Attributes;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Common.MVVM
{
  /// <summary>
  /// Binding the reward icon.
  /// </summary>
  [BindingTypes(new [] {typeof(GIModel)})]
  public class RewardIconBinding : BaseBundleGraphicBinding<Texture2D>
  {
    [SerializeField]
    private Image _image;

    private Sprite _cachedSprite;

    private int _loadVersion;

    /// <inheritdoc />
    protected override void SetValue(object val)
    {
      var giItem = val as GIModel;
      // Incremented on every call, including null, so a download still in flight from an earlier
      // value is ignored when it completes.
      var version = ++_loadVersion;

      if (giItem == null)
      {
        base.SetValue(null);
        return;
      }

      // Cleared first so the previous reward's icon does not show while the new one loads.
      _image.sprite = null;
      var assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();

      switch (giItem.Type)
      {
        case GameItemType.Material:
          base.SetValue(assetFacade.GetIconPath(val as GIBaseItem));
          break;

        case GameItemType.Experience:
        case GameItemType.AccountExperience:
          base.SetValue(assetFacade.GetXpIconPath());
          break;

        case GameItemType.PlayerTitle:
          var baseItem = val as  GIBaseItem;
          base.SetValue(assetFacade.GetMappedAssetUnityPath(baseItem.Name, baseItem.AssetsMap, EAssetType.Icon));
          break;

        case GameItemType.LeaderboardPoint:
          base.SetValue(null);

          if (_image != null)
          {
            _image.enabled = false;
            LoadingWheelSetActive(true);

            var leaderItem = (GILeaderboardPoint) giItem;
            
            DownloadableAssetSystem.Instance.LoadAsset(
              leaderItem.AssetsMap[EAssetType.Icon],
              DownloadableAssetConversion.ToTexture2D,
              handle =>
              {
                // A newer SetValue has run since this load began, so its result is dropped.
                if (version != _loadVersion)
                {
                  return;
                }
                ShowLeaderboardPoint(_image, handle);
              });
          }
          break;

        default:
          base.SetValue(null);
          _image.sprite = assetFacade.GetGameItemSetupIconById(giItem.Id, AssetFacade.EIconType.Regular);
          break;
      }
    }

    /// <inheritdoc />
    protected override void SetAsset(Texture2D asset)
    {
      if (asset != null)
      {
        // Wraps the whole texture in a sprite pivoted at its center.
        _image.sprite = Sprite.Create(asset, new Rect(0f, 0f, asset.width, asset.height), new Vector2(0.5f, 0.5f));
      }
    }

    private void ShowLeaderboardPoint(Image image, IDownloadableAsset<Texture2D> obj)
    {
      // Kept in a field so the sprite created for the leaderboard point stays referenced.
      _cachedSprite = SpriteHelper.CreateSprite(obj.Asset);
      image.sprite = _cachedSprite;
      _image.enabled = true;
      LoadingWheelSetActive(false);
    }
  }
}
