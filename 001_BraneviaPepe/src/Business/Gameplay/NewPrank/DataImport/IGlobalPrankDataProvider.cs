/*
 * Returns the float value configured for one EGlobalPrankVariable.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.DataImport
{
  public interface IGlobalPrankDataProvider
  {
    float GetGlobalVariableValue(EGlobalPrankVariable variable);
  }
}
