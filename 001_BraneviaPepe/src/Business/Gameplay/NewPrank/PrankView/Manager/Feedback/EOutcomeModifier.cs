/*
 * Modifiers on an effect outcome; None, implicitly zero, is the default value.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback
{
	public enum EOutcomeModifier
	{
		None,
		CriticalHit,
		Miss,
		Dodge
	}
}
