/*
 * Selects a basic or an advanced button click sound player.
 */
namespace Branevia.Pepe.Core.Audio
{
	public enum EButtonClickSoundPlayerType
	{
		Basic,
		Advanced
	}
}
