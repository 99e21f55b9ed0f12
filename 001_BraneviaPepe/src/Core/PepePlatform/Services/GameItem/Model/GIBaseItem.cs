/*
 * Base for game items that carry a required player level, an asset map and optional icon sprites.
 * The constructor converts the transport asset map to client keys, and Copy overwrites icons,
 * level and map from another base item. Serialize must run before the object is serialized and
 * Deserialize after it is loaded, since only the two lists hold the map in between.
 */
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.AssetMapHolder;
using global::Pepe.Client.Services.Transport.Data.Game.Config.Asset;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
	[System.Serializable]
	public abstract class GIBaseItem : GIModel, IAssetMapHolder
	{
		public Sprite Icon;
		public Sprite SmallIcon;

		protected GIBaseItem(string id, string name, short requiredPlayerLevel, Dictionary<TEAssetType, string> assetsMap) : base(id, name)
		{
			RequiredPlayerLevel = requiredPlayerLevel;
			// A null transport map gives the shared empty dictionary from the utilities, not a new
			// one.
			AssetsMap = GameItemUtilities.CreateAssetMap(assetsMap);
		}

		public short RequiredPlayerLevel { get; private set; }

		public string ItemName
		{
			get { return Name; }
		}

		public Dictionary<EAssetType, string> AssetsMap { get; private set; }

		/// <summary>
		/// The map is assigned by reference, so both items then share one dictionary. An argument
		/// that is not a base item changes nothing.
		/// </summary>
		public override void Copy(GIModel newItem)
		{
			var item = newItem as GIBaseItem;
			if (item == null)
			{
				return;
			}

			Icon = item.Icon;
			SmallIcon = item.SmallIcon;
			RequiredPlayerLevel = item.RequiredPlayerLevel;
			AssetsMap = item.AssetsMap;
		}

		[SerializeField] private List<EAssetType> _serializedAssetTypes = new List<EAssetType>();
		[SerializeField] private List<string> _serializedAssetIds = new List<string>();

		/// <summary>
		/// Copies the asset map into two parallel lists, which a serializer keeps where it drops a
		/// dictionary.
		/// </summary>
		public void Serialize()
		{
			// Clearing first keeps repeated calls from adding duplicate entries.
			_serializedAssetTypes.Clear();
			_serializedAssetIds.Clear();
			// A null map leaves both lists empty.
			if (AssetsMap == null)
			{
				return;
			}

			foreach (KeyValuePair<EAssetType, string> asset in AssetsMap)
			{
				_serializedAssetTypes.Add(asset.Key);
				_serializedAssetIds.Add(asset.Value);
			}
		}

		/// <summary>
		/// Rebuilds the asset map from the lists Serialize wrote.
		/// </summary>
		public void Deserialize()
		{
			// This always allocates a new dictionary, so a deserialized item never holds the
			// shared empty map.
			AssetsMap = new Dictionary<EAssetType, string>();
			// The loop stops at the shorter list if the lengths differ, and a repeated type
			// overwrites rather than throws. Example: types [A, B, A] with ids [x, y, z] give {A:
			// z, B: y}.
			for (int i = 0; i < _serializedAssetTypes.Count && i < _serializedAssetIds.Count; i++)
			{
				AssetsMap[_serializedAssetTypes[i]] = _serializedAssetIds[i];
			}
		}

		public override string ToString()
		{
			return string.Format("[GIBaseItem: RequiredPlayerLevel={0}]\n{1}", RequiredPlayerLevel, base.ToString());
		}
	}
}
