/*
 * A serializable pairing of a status effect type with a Sprite; the EStatusEffectType used here
 * resolves through the imported Battle.Skills.Enumeration namespace.
 */
using System;
using Branevia.Pepe.Battle.Skills.Enumeration;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.NewPrank
{
	[Serializable]
	public struct StatusEffectTypeSpriteKeyPair
	{
		public EStatusEffectType StatusEffectType;
		public Sprite            Sprite;
	}
}
