/*
 * A prize slot is either Free at 0 or Busy at 1.
 */
namespace Branevia.Pepe.Business.UI.CityPrizes
{
    public enum GenericPrizeState
    {
        Free,
        Busy
    }
}
