namespace Branevia.Pepe.Business.UI.Shop
{
    /// <summary>
    /// What the energy popup offers: which energy, and the item and amount the player lacks.
    /// </summary>
    public class ShopEnergyData
    {
        public EEnergyPopupType EnergyType;
        public string CostItemId;
        public int CostQuantity;
    }
}
