/*
 * External app stores; AmazonAppStore is zero, hence the default value.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.Store
{
	public enum EExternalStoreType
	{
		AmazonAppStore,
		AppleAppStore,
		GoogleAppStore
	}
}
