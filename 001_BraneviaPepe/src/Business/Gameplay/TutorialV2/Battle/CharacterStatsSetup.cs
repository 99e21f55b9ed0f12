/*
 * Serializable tutorial battle stats: integer health and float speed.
 */
using System;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2.Battle
{
	[Serializable]
	public struct CharacterStatsSetup
	{
		public int   Health;
		public float Speed;
	}
}
