/*
 * Holds the sprites for a store product button, plus static paths naming the transaction and
 * conversion settings data.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Store
{
	public class StoreProductConfiguration : ScriptableObject
	{
		public static string TransactionPath = "data/UI/StoreProductTransactionSettings";
		public static string ConversionPath  = "data/UI/StoreProductConversionSettings";

		public Sprite ButtonBody;
		public Sprite ButtonHolder;
	}
}
