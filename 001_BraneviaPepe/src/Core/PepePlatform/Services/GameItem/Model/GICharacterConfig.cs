/*
 * Config model for characters that holds the maximum quality and level cap from its transport
 * object. Copy overwrites both and does not call the base Copy.
 */
using global::Pepe.Client.Services.Transport.Data.Game.Config.Character;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
	[System.Serializable]
	public class GICharacterConfig : GIConfig
	{
		/// <summary>
		/// There is no parameterless constructor, so this model is only created from transport
		/// data.
		/// </summary>
		public GICharacterConfig(TCharacterConfig characterConfigData)
			: base(characterConfigData.Id, characterConfigData.Name)
		{
			MaximumQuality = characterConfigData.MaximumQuality;
			LevelCap = characterConfigData.LevelCap;
		}

		public override GameItemType Type { get { return GameItemType.CharacterConfig; } }

		public int MaximumQuality { get; private set; }

		public int LevelCap { get; private set; }

		public override void Copy(GIModel newItem)
		{
			var item = newItem as GICharacterConfig;
			if (item == null)
			{
				return;
			}

			MaximumQuality = item.MaximumQuality;
			LevelCap = item.LevelCap;
		}
	}
}
