/*
 * Converts an asset map keyed by the transport enum into one keyed by the client's asset type,
 * keeping the string values.
 */
using System.Collections.Generic;
using System.Linq;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem
{
	public static class GameItemUtilities
	{
		/// <summary>
		/// Every null input returns this same instance, so anything written into it is seen by all
		/// callers.
		/// </summary>
		private static readonly Dictionary<EAssetType, string> _emptyDictionary = new Dictionary<EAssetType, string>();
		private static readonly AssetTypeComparer _comparer = new AssetTypeComparer();

		public static Dictionary<EAssetType, string> CreateAssetMap(
			Dictionary<global::Pepe.Client.Services.Transport.Data.Game.Config.Asset.TEAssetType,
				string> thriftAssetMap)
		{
			// ToDictionary throws if two transport keys convert to the same client key under the
			// comparer.
			return
				thriftAssetMap == null
				? _emptyDictionary
				: thriftAssetMap.ToDictionary(i => ThriftEnumConversion.ToEAssetType(i.Key), i => i.Value, _comparer);
		}
	}
}
