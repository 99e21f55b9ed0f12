/*
 * Describes one tutorial balloon: its text key, the marker it relates to, its anchoring, pivot,
 * position and size (500 by 300 unless set), and how its tail is directed.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2.StepBehaviours
{
	[Serializable]
	public class BalloonDescriptor
	{
		public string							Marker;
		public string							LocalizationKey;
		public EAnchorPresets					Anchor	= EAnchorPresets.MiddleCenter;
		public EPivotPresets					Pivot	= EPivotPresets.MiddleCenter;
		public float							X;
		public float							Y;
		public float							Width	= 500f;
		public float							Height	= 300f;
		public ETutorialArrowBehaviour			Tail;
		public float							Offset = 0.5f;
		public float							Angle  = 0.5f;
	}
}
