/*
 * Holds one resource row: item id, current amount and needed amount.
 */
namespace Branevia.Pepe.Business.UI.ResourcesPopup
{
    public class FindResourceItem
    {
        public string ItemId;
        public int CurrentAmount;
        public int NeededAmount;

        public FindResourceItem()
        {
        }
    }
}
