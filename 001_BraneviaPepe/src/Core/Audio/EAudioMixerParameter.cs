/*
 * Names the four audio mixer volume parameters: music, sfx, ambiences and object ambiences.
 */
namespace Branevia.Pepe.Core.Audio
{
	public enum EAudioMixerParameter
	{
		MusicVolume,
		SfxVolume,
		AmbiencesVolume,
		ObjectsAmbiencesVolume
	}
}
