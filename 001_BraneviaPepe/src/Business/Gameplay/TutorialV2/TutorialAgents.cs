/*
 * Serialized lists of agent IDs and anchor transforms, exposed read-only through ITutorialAgents.
 * TutorialAgentsManager pairs the two arrays by index, so they need matching order.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using Branevia.Pepe.Assets.source.Business.Gameplay.TutorialV2.Agents;
namespace Branevia.Pepe.Business.Gameplay.TutorialV2{
	[Serializable]
	public class TutorialAgents : ITutorialAgents {

		[SerializeField, UsedImplicitly]  private string[] _agentsId;
		[SerializeField, UsedImplicitly]  private Transform[] _agentsAnchor;

		public string[] AgentsId => _agentsId;

		public Transform[] AgentsAnchor => _agentsAnchor;
	}
}
