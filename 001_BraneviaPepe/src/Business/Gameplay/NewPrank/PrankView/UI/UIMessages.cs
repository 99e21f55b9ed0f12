/*
 * Five text feedback messages, one per feedback kind: stat change, status effect, heal, counter
 * and damage. Each pairs a scene object with that kind's payload and implements
 * INewPrankUIMessage, so code typed to that interface can take any of them.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills;
using Branevia.Pepe.Business.Gameplay.NewPrank.Skills.Effect;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.UI
{
	public struct ChangeStatTextFeedbackMessage : INewPrankUIMessage
	{
		/// <summary>
		/// A message made with new or default has SceneObject null until it is assigned. Structs
		/// copy on assignment, so set the fields before the message is passed on, because edits to
		/// a copy never reach the original.
		/// </summary>
		public ISceneObject SceneObject;
		public ChangeStatFeedbackPayload FeedbackPayload;
	}

	public struct ApplyStatusEffectTextFeedbackMessage : INewPrankUIMessage
	{
		public ISceneObject SceneObject;
		public ApplyStatusEffectFeedbackPayload FeedbackPayload;
	}

	public struct HealTextFeedbackMessage : INewPrankUIMessage
	{
		public ISceneObject SceneObject;
		public HealFeedbackPayload FeedbackPayload;
	}

	public struct CounterTextFeedbackMessage : INewPrankUIMessage
	{
		public ISceneObject SceneObject;
		public CounterFeedbackPayload FeedbackPayload;
	}

	public struct DamageTextFeedbackMessage : INewPrankUIMessage
	{
		public ISceneObject SceneObject;
		public DamageFeedbackPayload FeedbackPayload;
	}
}
