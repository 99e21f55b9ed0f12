/*
 * A serializable pairing of a skill id with a MusicImpl.
 */
using System;

namespace Branevia.Pepe.Business.Gameplay.Prank.Setup
{
	[Serializable]
	public struct MusicOverride
	{
		public string SkillId;
		public MusicImpl NewMusic;
	}
}
