/*
 * Exposes an array of tutorial agent ids and an array of Transform anchors for those agents.
 */
using UnityEngine;

namespace Branevia.Pepe.Assets.source.Business.Gameplay.TutorialV2.Agents
{
	public interface ITutorialAgents
	{
		string[] AgentsId { get; }
		Transform[] AgentsAnchor { get; }
	}
}
