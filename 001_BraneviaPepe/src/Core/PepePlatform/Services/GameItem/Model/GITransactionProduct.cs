/*
 * Store product that adds a price reference to the base product, which is built from the reward
 * lookup table and the transport product. Copy sets the price reference from another transaction
 * product before the base copy runs, and does nothing for other types.
 */
using System.Collections.Generic;

using Pepe.Client.Services.Transport.Data.Game.Item.Store.Product;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    public class GITransactionProduct : GIBaseProduct
    {
        public GITransactionProduct(Dictionary<string, GIReward> dataSource, TTransactionProduct product) : base(dataSource, product)
        {
            PriceReference = product.PriceReference;
        }

        public override GameItemType Type
        {
            get { return GameItemType.TransactionProduct; }
        }

        public string PriceReference { get; private set; }

        public override void Copy(GIModel newItem)
        {
            GITransactionProduct item = newItem as GITransactionProduct;

            if (item == null)
            {
                return;
            }
            PriceReference = item.PriceReference;

            base.Copy(item);
        }

    }
}
