/*
 * Client model of an alliance item that holds the flag source and palette lists from its transport
 * object. Copy replaces the contents of those lists in place and then copies the base-item fields.
 */
using System.Collections.Generic;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
	[System.Serializable]
	public class GIAlliance : GIBaseItem
	{
		public List<string> FlagSources { get; private set; }

		public List<string> FlagPalettes { get; private set; }

		public GIAlliance()
			: base(string.Empty, string.Empty, -1, null)
		{
		}

		public GIAlliance(global::Pepe.Client.Services.Transport.Data.Game.Item.Alliance.TAlliance obj)
			: base(obj.Id, obj.Name, obj.RequiredPlayerLevel, obj.AssetsMap)
		{
			FlagSources = obj.SourceList;
			FlagPalettes = obj.PaletteList;
		}

		public override GameItemType Type { get { return GameItemType.Alliance; } }

		public override void Copy(GIModel newItem)
		{
			var item = newItem as GIAlliance;
			if (item == null)
			{
				return;
			}

			// The existing lists are cleared and refilled rather than swapped. Anyone holding
			// these list references therefore sees the new contents.
			FlagSources.Clear();
			FlagSources.AddRange(item.FlagSources);
			FlagPalettes.Clear();
			FlagPalettes.AddRange(item.FlagPalettes);

			base.Copy(newItem);
		}
	}
}
