/*
 * Shows a region's small icon: the region's Id is looked up through the AssetFacade service and
 * the resulting sprite is passed to the base image binding.
 */
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.MVVM.Attributes;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Common.MVVM
{
  /// <summary>
  /// Extends <see cref="ImageBinding"/> to Region icon pulling.
  /// </summary>
  [BindingTypes(new [] { typeof(GIRegion) })]
  public class RegionIconBinding : ImageBinding
  {
    /// <inheritdoc />
    protected override void SetValue(object obj)
    {
      var itemData = (GIRegion)obj;

      // Null leaves the current image untouched.
      if (itemData != null)
      {
        var regionIcon = ServiceFactory.Instance.Resolve<AssetFacade>().GetGameItemSetupIconById(itemData.Id, AssetFacade.EIconType.Small);
        base.SetValue(regionIcon);
      }
    }
  }
}
