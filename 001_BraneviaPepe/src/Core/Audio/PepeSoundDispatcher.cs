using System.Collections.Generic;
using System.Linq;
using Frictionless;
using Branevia.Pepe.Business.Sound.Prank;
using Branevia.Pepe.Common.Util;
using UnityEngine;

namespace Branevia.Pepe.Core.Audio
{
	/// <inheritdoc cref="BaseSoundPlayer"/>
	/// <summary>
	/// MonoBehaviour meant to be always attached to a character so their events can communicate with it
	/// </summary>
	public class PepeSoundDispatcher : BaseSoundPlayer, ICharacterPrefabComponent
	{
		/// <summary>
		/// Listener that evaluates a condition
		/// </summary>
		/// <param name="condition">the condition to evaluate</param>
		/// <param name="value">the result of the evaluation</param>
		/// <returns>true if the listener knows this condition</returns>
		public delegate bool EvaluateConditionListener(int condition, out bool value);

		/// <summary>
		/// List of listeners that will evaluate a condition
		/// </summary>
		private readonly List<EvaluateConditionListener> _conditionListeners = new List<EvaluateConditionListener>();

		/// <summary>
		/// IDictionary to add on every event of the controller, it is considered normal that is not in the normal inspector
		/// </summary>
		public StringStringSerializableDictionary SoundGroupOverrides;

		/// <summary>
		/// List of animation clips to not play sfxs. No dictionary on PT so we looping through the list.
		/// </summary>
		public List<string> SupressSfxOnAnimationClips;

		/// <summary>
		/// Life management, once instantiated this will reference to the instance.
		/// </summary>
		private IAudioPlayerFacade _audioPlayerCached;

		/// <summary>
		/// Returns the instance of the AudioPlayPlayer, if the instance is null will be resolved and cached.
		/// </summary>
		private IAudioPlayerFacade _audioPlayer
		{
			// The service is resolved lazily once and cached; it is never cleared on disable.
			get { return _audioPlayerCached ?? (_audioPlayerCached = ServiceFactory.Instance.Resolve<IAudioPlayerFacade>(true)); }
		}

		/// <inheritdoc />
		public void AddConditionListener(EvaluateConditionListener listener)
		{
			_conditionListeners.Add(listener);
		}

		/// <inheritdoc />
		public void RemoveConditionListener(EvaluateConditionListener listener)
		{
			_conditionListeners.Remove(listener);
		}

		/// <summary>
		/// Returns the overridden value of the key if exists or the original key otherwise
		/// </summary>
		/// <param name="groupName">Original key</param>
		/// <returns>Overridden value or original key</returns>
		private string GetPatchedGroupName(string groupName)
		{
			// A non-empty _soundName overrides every requested group, including the override
			// table.
			if (!string.IsNullOrEmpty(_soundName))
			{
				return _soundName;
			}

			string overridenName;
			return SoundGroupOverrides.TryGetValue(groupName, out overridenName) ? overridenName : groupName;
		}

		/// <summary>
		/// Ask everyone that should evaluate a condition
		/// </summary>
		/// <param name="condition">the condition to evaluate</param>
		/// <returns>true if someone knows this condition</returns>
		private bool EvaluateCondition(int condition)
		{
			for (int i = 0; i < _conditionListeners.Count; i++)
			{
				bool value;
				// The first listener that recognises the condition decides the result; an unknown
				// condition counts as false.
				if (_conditionListeners[i](condition, out value))
				{
					return value;
				}
			}

			return false;
		}

		/// <summary>
		/// Play a generic sound, used mainly in CityBuilder
		/// </summary>
		/// <param name="identifier">the sound to play</param>
		public virtual void PlayGenericSound(string identifier)
		{
			Messaging.MessageRouter.RaiseMessage(new GenericSoundMessage { Identifier = identifier });
		}

		/// <summary>
		/// Plays a 2D sound with the given parameter from the animation event
		/// </summary>
		/// <param name="eventData"></param>
		public virtual void PlaySound2D(AnimationEvent eventData)
		{
			if (_audioPlayer != null)
			{
				if (SupressSfxOnAnimationClips != null && SupressSfxOnAnimationClips.Count > 0)
				{
					// A clip on this list suppresses the sound for every 2D animation event it
					// raises.
					if (SupressSfxOnAnimationClips.Contains(eventData.animatorClipInfo.clip.name))
					{
						return;
					}
				}
				
				_audioPlayer.Play2D(GetPatchedGroupName(eventData.stringParameter), false);
			}
		}

		/// <summary>
		/// Plays a 2D sound with the given parameter from the animation event in a loop
		/// </summary>
		/// <param name="groupName"></param>
		public virtual void PlaySound2DInLoop(string groupName)
		{
			if (_audioPlayer != null)
			{
				_audioPlayer.Play2D(GetPatchedGroupName(groupName), true);
			}
		}

		/// <summary>
		/// Stops a 2D sound with the given parameter from the animation event that plays in a loop
		/// </summary>
		/// <param name="groupName"></param>
		public virtual void StopSound2DInLoop(string groupName)
		{
			if (_audioPlayer != null)
			{
				_audioPlayer.Stop(GetPatchedGroupName(groupName));
			}
		}

		/// <summary>
		/// Evaluate a condition and play a 3D sound with the given parameter from the animation event
		/// </summary>
		/// <param name="eventData">the animation event related to the interaction</param>
		public virtual void PlaySound3DCondition(AnimationEvent eventData)
		{
			if (EvaluateCondition(eventData.intParameter))
			{
				PlaySound3D(eventData.stringParameter);
			}
		}

		/// <summary>
		/// Plays a 3D sound with the given sound group name
		/// </summary>
		/// <param name="groupName">the name to play</param>
		public virtual void PlaySound3D(string groupName)
		{
			if (_audioPlayer != null)
			{
				_audioPlayer.Play3D(GetPatchedGroupName(groupName), transform.position, false);
			}
		}

		/// <summary>
		/// Evaluate a condition and play a 3D sound with the given parameter from the animation event attached to prefab
		/// </summary>
		/// <param name="eventData">the animation event related to the interaction</param>
		public virtual void PlaySound3DConditionAttached(AnimationEvent eventData)
		{
			if (EvaluateCondition(eventData.intParameter))
			{
				// The name is patched here and again inside PlaySound3DAttached, so an override
				// value is itself looked up in the table a second time.
				PlaySound3DAttached(GetPatchedGroupName(eventData.stringParameter));
			}
		}

		/// <summary>
		/// Plays a 3D sound with the given sound group name attached to the prefab
		/// </summary>
		/// <param name="groupName">the name to play</param>
		public virtual void PlaySound3DAttached(string groupName)
		{
			if (_audioPlayer != null)
			{
				_audioPlayer.Play3D(GetPatchedGroupName(groupName), transform, false);
			}
		}

		/// <inheritdoc />
		public void CopyTo(ref UnityEngine.Object copyTarget)
		{
			var dispatcher = (PepeSoundDispatcher)copyTarget;

			// The copy gets a new dictionary with the same entries, so edits to one prefab's
			// overrides do not reach the other.
			dispatcher.SoundGroupOverrides = new StringStringSerializableDictionary();
			List<KeyValuePair<string, string>> entries = SoundGroupOverrides.ToList();
			
			foreach (KeyValuePair<string, string> pair in entries)
			{
				dispatcher.SoundGroupOverrides.Add(pair);
			}
		}
	}
}
