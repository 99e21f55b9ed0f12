/*
 * Turns a transport curve of quantified item references into three matching views in ascending key
 * order: a sorted dictionary, a key list and a value list. Index i of PaymentItemKeys pairs with
 * index i of PaymentItemValues, and the dictionary holds the same list instances. ToString prints
 * every key with its references.
 */
using System.Collections.Generic;
using System.Linq;
using Pepe.Client.Services.Transport.Data.Game.Item;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    public class GIPaymentItemCurve
    {
        public readonly SortedDictionary<int, List<GIQuantifiedGameItemReference>> PaymentItems;

        public readonly List<int> PaymentItemKeys;

        public readonly List<List<GIQuantifiedGameItemReference>> PaymentItemValues;
        
        public GIPaymentItemCurve(TQuantifiedGameItemReferenceCurve referenceCurve)
        {
            PaymentItems = new SortedDictionary<int, List<GIQuantifiedGameItemReference>>();

            PaymentItemKeys = new List<int>(referenceCurve.PaymentItems.Count);
            PaymentItemValues = new List<List<GIQuantifiedGameItemReference>>(referenceCurve.PaymentItems.Count);
            
            // Sorting before the loop makes both lists come out in key order. For example, source
            // keys {5,1,3} give PaymentItemKeys [1,3,5].
            var orderedPaymentItems = referenceCurve.PaymentItems.OrderBy(x => x.Key);

            foreach (var kvp in orderedPaymentItems)
            {
                var key = kvp.Key;
                // The same converted list goes into both the dictionary and PaymentItemValues, so
                // changing one changes the other.
                var value = kvp.Value.Select(x => new GIQuantifiedGameItemReference(x)).ToList();

                PaymentItems.Add(key, value);
                PaymentItemKeys.Add(key);
                PaymentItemValues.Add(value);
            }
        }

        public override string ToString()
        {
            if (PaymentItems == null)
            {
                return "[GIPaymentItemCurve: PaymentItems=null]";
            }
            
            var paymentItemsStr = new System.Text.StringBuilder();
            foreach (var kvp in PaymentItems)
            {
                paymentItemsStr.Append(kvp.Key).Append("=");
                if (kvp.Value == null)
                {
                    paymentItemsStr.AppendLine("null,");
                }
                else
                {
                    string[] cols = new string[kvp.Value.Count];
                    for (int i = 0; i < kvp.Value.Count; ++i)
                    {
                        cols[i] = kvp.Value[i].ToString();
                    }
                    // Each entry is written as "key=[a,b]," followed by a line break.
                    paymentItemsStr.Append('[').Append(string.Join(",", cols)).AppendLine("],");
                }
            }
            return $"[GIPaymentItemCurve: PaymentItems={paymentItemsStr}]";
        }
    }
}
