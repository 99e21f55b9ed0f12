/*
 * Extension method that turns the transport's external store type into EExternalStoreType; each of
 * the three transport values maps to one client value, and anything else throws an Exception
 * naming the value.
 */
using System;
using Pepe.Client.Services.Transport.Data.Game.Item.Store.External;

namespace Branevia.Pepe.Core.PepePlatform.Services.Store
{
	public static class EExternalStoreTypeUtils
	{
		public static EExternalStoreType From(this TEExternalStoreType type)
		{
			switch (type)
			{
				case TEExternalStoreType.AMAZON_APP_STORE:
					return EExternalStoreType.AmazonAppStore;
				case TEExternalStoreType.APPLE_APP_STORE:
					return EExternalStoreType.AppleAppStore;
				case TEExternalStoreType.GOOGLE_APP_STORE:
					return EExternalStoreType.GoogleAppStore;
				default:
					throw new Exception(string.Format("Couldn't cast TExternalStoreType to ExternalStoreType. Code: {0}", type));
			}
		}
	}
}
