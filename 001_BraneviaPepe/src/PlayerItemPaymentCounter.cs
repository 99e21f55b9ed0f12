/*
 * Inventory item for a transport payment counter, holding its value, zero value and next reset
 * time alongside the common item fields. It is built only from a TPlayerPaymentCounter, and Copy
 * refreshes it from another counter.
 */
using System;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Pepe.Client.Services.Transport.Data.Player.Item.Counter.Payment;

public class PlayerItemPaymentCounter : PlayerItem {
	public PlayerItemPaymentCounter( TPlayerPaymentCounter playerPaymentCounter ) {
		ItemId = playerPaymentCounter.ItemId;
		PlayerItemId = playerPaymentCounter.Id;
		Type = EPlayerItemType.PaymentCounter;
		Quantity = playerPaymentCounter.Quantity;
		ClientData = playerPaymentCounter.ClientData;
		// Value and ZeroValue are explicitly cast to int here.
		Value = (int)playerPaymentCounter.Value;
		ZeroValue = (int)playerPaymentCounter.ZeroValue;
		CounterNextReset = playerPaymentCounter.CounterNextReset;
	}

	public int Value { get; set; }
	public int ZeroValue { get; set; }
	public long CounterNextReset { get; set; }

	public override void Copy( PlayerModel src ) {
		var entity = src as PlayerItemPaymentCounter;
		// Unlike the other item types' Copy, a mismatched source throws before any field is
		// changed instead of being ignored.
		if ( entity == null ) {
			throw new ArgumentException( "Received PlayerModel is not a PaymentCounter." );
		}
		base.Copy( src );
		Value = entity.Value;
		ZeroValue = entity.ZeroValue;
		CounterNextReset = entity.CounterNextReset;
	}
}
