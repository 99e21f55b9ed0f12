/*
 * Wraps an advertising product as a transaction-product game item. All data handling is left to
 * GIBaseProduct.
 */
using Pepe.Client.Services.Transport.Data.Game.Item.Store.Product;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    public class GIOfferwallProduct : GIBaseProduct
    {
        public GIOfferwallProduct(TAdvertisingProduct product)
            : base(product)
        { }

        public override GameItemType Type
        {
            get { return GameItemType.TransactionProduct; }
        }

        public override void Copy(GIModel newItem)
        {
            // Only another GIOfferwallProduct is copied. Any other type is ignored.
            GIOfferwallProduct item = newItem as GIOfferwallProduct;

            if (item != null)
            {
                base.Copy(item);
            }
        }
    }
}
