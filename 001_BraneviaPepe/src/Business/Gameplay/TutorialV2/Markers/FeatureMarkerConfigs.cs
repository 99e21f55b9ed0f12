/*
 * Serialized marker data linking a marker name to a tutorial step. FeatureMarkerConfig adds a step
 * config number, and MarkerConfig adds an activation condition that defaults to ActiveAfter.
 */
using System;
namespace Branevia.Pepe.Business.Gameplay.TutorialV2.Markers
{
	[Serializable]
	public class FeatureMarkerConfig
	{
		public string Marker;
		public string TutorialStep;
		public int TutorialStepConfig;
	}
	[Serializable]
	public class MarkerConfig
	{
		public string Marker;
		public string TutorialStep;
		public EMarkerActivationCondition ActivationCondition = EMarkerActivationCondition.ActiveAfter;

		public enum EMarkerActivationCondition
		{
			None,
			ActiveAfter,
			ActiveBefore
		}
		
	}
}
