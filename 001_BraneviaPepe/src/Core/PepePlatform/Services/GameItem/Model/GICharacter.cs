/*
 * Character item model that keeps rarity, experience curve id, related regions, an uncollectable
 * flag, and a map from evolution level to skin id. The map's levels are cached in ascending order
 * so RetrieveSkinIndex can turn any evolution level into a 1-based skin index. Copy refills the
 * region list and skin map in place, rebuilds that cache, then copies the base-item fields.
 */
using System.Collections.Generic;
using System.Linq;
using global::Pepe.Client.Services.Transport.Data.Game.Config.Asset;
using global::Pepe.Client.Services.Transport.Data.Game.Item.Character;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
	[System.Serializable]
	public class GICharacter : GIBaseItem
	{
		public GICharacter()
			: base(string.Empty, string.Empty, -1, null)
		{
		}

		public GICharacter(TCharacter obj)
			: base(obj.Id, obj.Name, obj.RequiredPlayerLevel, obj.AssetsMap)
		{
			Rarity = ThriftEnumConversion.ToECharacterRarity(obj.Rarity);
			ExperienceCurveReference = obj.ExperienceReference;
			RelatedRegionList = obj.RelatedRegionList;
			// With no transport skin map, a single level-1 entry with an empty skin is used, so
			// the ordered level list has at least one level.
			EvolutionSkinsMap = obj.EvolutionSkinsMap ?? new Dictionary<int, string> {
				{ 1, string.Empty}
			};

			IsUncollectable = obj.IsUncollectable;
			_evolutionSkinsOrderedLevels = EvolutionSkinsMap.Keys.OrderBy(x => x).ToList();
		}

		public override GameItemType Type
		{
			get { return GameItemType.Character; }
		}

		public ECharacterRarity Rarity { get; private set; }

		public string ExperienceCurveReference { get; private set; }

		public List<string> RelatedRegionList { get; private set; }

		public Dictionary<int, string> EvolutionSkinsMap { get; private set; }

		public bool IsUncollectable { get; private set; }

		/// <summary>
		/// Scans the sorted levels from the highest down and returns the 1-based position of the
		/// highest level not above evoLevel. Example: for levels [1, 3, 5] and evoLevel 4, level 5
		/// fails and level 3 passes, so the result is 2. Below the lowest level the result is 1.
		/// </summary>
		public int RetrieveSkinIndex(int evoLevel)
		{
			for (var i = _evolutionSkinsOrderedLevels.Count - 1; i >= 0; i--)
			{
				if (evoLevel >= _evolutionSkinsOrderedLevels[i])
				{
					return i + 1;
				}
			}

			return 1;
		}

		/// <summary>
		/// Exact match only. With levels 1, 3 and 5, level 4 returns false, although
		/// RetrieveSkinIndex maps it to skin 2.
		/// </summary>
		public bool HasSkinAtEvolutionLevel(int evoLevel)
		{
			return EvolutionSkinsMap.ContainsKey(evoLevel);
		}

		private List<int> _evolutionSkinsOrderedLevels;

		public override string ToString()
		{
			return string.Format("[GICharacter: Rarity={0}, ExperienceCurveReference={1}]\n{2}",
				Rarity,
				ExperienceCurveReference,
				base.ToString());
		}

		public override void Copy(GIModel newItem)
		{
			var item = newItem as GICharacter;
			if (item == null)
			{
				return;
			}

			IsUncollectable = item.IsUncollectable;
			Rarity = item.Rarity;
			ExperienceCurveReference = item.ExperienceCurveReference;
			// The region list and skin map are refilled in place, so existing references to them
			// see the new entries.
			RelatedRegionList.Clear();
			RelatedRegionList.AddRange(item.RelatedRegionList);
			EvolutionSkinsMap.Clear();
			foreach (var entry in item.EvolutionSkinsMap)
			{
				EvolutionSkinsMap.Add(entry.Key, entry.Value);
			}

			// The cache must be rebuilt after the map changes; otherwise RetrieveSkinIndex would
			// search the old levels.
			_evolutionSkinsOrderedLevels = EvolutionSkinsMap.Keys.OrderBy(x => x).ToList();

			base.Copy(newItem);
		}
	}
}
