namespace Branevia.Pepe.Business.UI.Shop
{
    /// <summary>
    /// What the energy popup offers: the energy item that is short, how much of it is needed, and
    /// which kind of energy it is.
    /// </summary>
    public class ShopEnergyData
    {
        public string CostItemId;
        public int CostQuantity;
        public EEnergyPopupType EnergyType;
    }
}
