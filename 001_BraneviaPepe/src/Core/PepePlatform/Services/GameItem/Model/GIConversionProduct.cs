/*
 * Conversion product that adds a payment-item curve, built from the transport curve, on top of the
 * shared product fields. Copy takes the other product's curve and then runs the product base copy.
 */
using System.Collections.Generic;
using global::Pepe.Client.Services.Transport.Data.Game.Item.Store.Product;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
	public class GIConversionProduct : GIBaseProduct
	{
		public GIConversionProduct(Dictionary<string, GIReward> dataSource, TConversionProduct product)
			: base(dataSource, product)
		{
			PaymentItemCurve = new GIPaymentItemCurve(product.PaymentItemsCurve);
		}

		public override GameItemType Type
		{
			get { return GameItemType.ConversionProduct; }
		}

		public GIPaymentItemCurve PaymentItemCurve { get; private set; }

		public override string ToString()
		{
			// The base text comes first here, while the other models in this document put it last.
			return string.Format("[GIConversionProduct: Base={0}, PaymentItemCurve={1}]", 
				base.ToString(), 
				PaymentItemCurve);
		}

		public override void Copy(GIModel newItem)
		{
			var item = newItem as GIConversionProduct;
			if (item == null)
			{
				return;
			}

			// The curve is shared by reference with the source, not rebuilt.
			PaymentItemCurve = item.PaymentItemCurve;

			base.Copy(item);
		}
	}
}
