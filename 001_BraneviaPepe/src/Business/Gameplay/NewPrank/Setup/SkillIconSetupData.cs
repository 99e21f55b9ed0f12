/*
 * Defines a setup type with None and HudButtons, and a serializable pair of an icon name and a
 * background Color.
 */
using System;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Setup
{
	public enum ESkillIconSetupType
	{
		None,
		HudButtons
	}

	[Serializable]
	public struct IconSetupData
	{
		public string Name;
		public Color BgColor;
	}
}
