/*
 * Building subtypes Bank, House and Mission; Bank is the zero default.
 */
namespace Branevia.Pepe.Business.Gameplay.Inventory
{
  public enum EBuildingSubtype
  {
    Bank,
    House,
    Mission
  }
}
