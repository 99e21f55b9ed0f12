/*
 * Event arguments for store tab events; the shared Empty instance has a null StoreId and is used
 * for selection toggles.
 */
namespace Branevia.Pepe.Business.UI.Store.V2
{
	public class StoreViewEventArgs : System.EventArgs
	{
		public readonly string StoreId;

		public StoreViewEventArgs(string storeId)
		{
			StoreId = storeId;
		}

		public static readonly StoreViewEventArgs Empty = new StoreViewEventArgs(null);
	}
}
