/*
 * Shows a region's localized name as text: a GIRegion's name goes through the localization service
 * and the result is passed to the base text binding.
 */
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM.Attributes;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;

namespace Branevia.Pepe.Common.MVVM.Bindings
{
  /// <summary>
  /// Extends <see cref="TextBinding"/> to Region name pulling.
  /// </summary>
  [BindingTypes(new [] { typeof(GIRegion) })]
  public class RegionNameBinding : TextBinding
  {
    private LocalizationService _localizationService;

    /// <inheritdoc />
    protected override void Awake()
    {
      // Resolved before base.Awake, so the service is already set when the base class starts.
      _localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();

      base.Awake();
    }
    /// <inheritdoc />
    protected override void SetValue(object obj)
    {
      var regionData = (GIRegion)obj;

      // A null region is ignored and the previous text stays.
      if (regionData != null)
      {
        var regionName = _localizationService.GetLocalizedRegionName(regionData.Name);
        base.SetValue(regionName);
      }
    }
  }
}
