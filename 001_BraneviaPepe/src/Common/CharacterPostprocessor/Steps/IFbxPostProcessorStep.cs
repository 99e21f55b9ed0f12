/*
 * One step that receives a GameObject, its FBX user property collection, and the old and new
 * AnimationClips.
 */
using Branevia.Pepe.Common.FbxPropertyCollector;
using UnityEngine;

namespace Branevia.Pepe.Common.CharacterPostprocessor.Steps
{
	public interface IFBXPostProcessorStep
	{
		void Process(
			GameObject obj,
			FBXUserPropertyCollection propertyCollection,
			AnimationClip oldClip,
			AnimationClip newClip);
	}
}
