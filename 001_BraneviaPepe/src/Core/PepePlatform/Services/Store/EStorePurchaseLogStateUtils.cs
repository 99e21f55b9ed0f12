/*
 * Extension method that converts the transport's purchase log state into EStorePurchaseLogState;
 * REQUESTED, CONFIRMED, DELIVERED and FAILED map by name, and any other value throws an Exception
 * that includes it.
 */
using System;
using Pepe.Client.Services.Transport.Data.Game.Item.Store.Log;

namespace Branevia.Pepe.Core.PepePlatform.Services.Store
{
	public static class EStorePurchaseLogStateUtils
	{
		public static EStorePurchaseLogState From(this TEStorePurchaseLogState state)
		{
			switch (state)
			{
				case TEStorePurchaseLogState.CONFIRMED:
					return EStorePurchaseLogState.Confirmed;
				case TEStorePurchaseLogState.DELIVERED:
					return EStorePurchaseLogState.Delivered;
				case TEStorePurchaseLogState.FAILED:
					return EStorePurchaseLogState.Failed;
				case TEStorePurchaseLogState.REQUESTED:
					return EStorePurchaseLogState.Requested;
				default:
					throw new Exception(string.Format("Couldn't convert TEStorePurchaseLogState to EStorePurchaseLogState. Code {0}", state));
			}
		}
	}
}
