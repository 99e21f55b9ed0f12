/*
 * ScriptableObject asset holding a list of name pairs, each mapping an original animation clip
 * name to an override clip name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Common.Util
{
	public class AnimatorOverrideDescriptor : ScriptableObject
	{
		[System.Serializable]
		[SerializeField]
		public class AnimationOverrideDescription
		{
			public string OriginalClipName;
			public string OverrideClipName;

			public AnimationOverrideDescription(string originalClipName, string overrideClipName)
			{
				OriginalClipName = originalClipName;
				OverrideClipName = overrideClipName;
			}
		}

		[SerializeField]
		public List<AnimationOverrideDescription> AnimationOverrideDescriptions;
	}
}
