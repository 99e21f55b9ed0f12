/*
 * Implements the player facade over Branevia.Sound.DoctorAudio. Fire-and-forget calls go straight
 * through, while calls that return a handle wrap the result in DoctorPlayingAudio. Voice-overs are
 * resolved through a configuration loaded asynchronously by InitializeVoiceOverConfiguration.
 * Until that load's callback has stored the configuration, PlayVoiceOver returns silently.
 */
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.CharacterBuild.Data;
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Core.Audio
{
	/// <summary>
	/// Seam between the audio framework and the 'application layer'. 
	/// </summary>
	public class DoctorAudioPlayerFacade : IAudioPlayerFacade
	{
		private VoiceOverConfiguration _voiceOverConfiguration;

		/// <inheritdoc />
		public void InitializeVoiceOverConfiguration()
		{
			// A load is requested only while no configuration is stored. The field is filled by
			// the load callback, not by this call.
			if (_voiceOverConfiguration == null)
			{
				AssetBundleResources.LoadAsync<VoiceOverConfiguration>("data/VoiceOverConfiguration", obj => _voiceOverConfiguration = obj);
			}
		}

		/// <inheritdoc />
		public void Play2DAndForget(string audioId)
		{
			Branevia.Sound.DoctorAudio.Play2D(audioId);
		}

		/// <inheritdoc />
		public IPlayingAudio Play2D(string audioId, bool repeat)
		{
			return new DoctorPlayingAudio(Branevia.Sound.DoctorAudio.Play2D(audioId, repeat));
		}

		/// <inheritdoc />
		public void Play3DAndForget(string audioId, Vector3 position)
		{
			Branevia.Sound.DoctorAudio.Play3D(audioId, position);
		}

		/// <inheritdoc />
		public IPlayingAudio Play3D(string audioId, Vector3 position, bool repeat)
		{
			return new DoctorPlayingAudio(Branevia.Sound.DoctorAudio.Play3D(audioId, position, repeat));
		}

		/// <inheritdoc />
		public void Play3DAndForget(string audioId, Transform follow)
		{
			Branevia.Sound.DoctorAudio.Play3D(audioId, follow);
		}

		/// <inheritdoc />
		public IPlayingAudio Play3D(string audioId, Transform follow, bool repeat)
		{
			return new DoctorPlayingAudio(Branevia.Sound.DoctorAudio.Play3D(audioId, follow, repeat));
		}

		/// <inheritdoc />
		public void PlayVoiceOver(string eventName, string characterName)
		{
			if (_voiceOverConfiguration == null)
			{
				return;
			}

			VoiceOverEvent voiceOverEvent = _voiceOverConfiguration.GetEvent(eventName);
			
			if (voiceOverEvent == null)
			{
				return;
			}

			// A Chance of 1 or more always plays; otherwise the voice-over plays with that
			// probability. For example, Chance 0.25 plays when Random.value is below 0.25, so
			// about one call in four.
			bool shouldPlayVoiceOver = voiceOverEvent.Chance >= 1f || Random.value < voiceOverEvent.Chance;
			if (!shouldPlayVoiceOver)
			{
				return;
			}

			string characterFamily = ServiceFactory.Instance.Resolve<AssetFacade>().GetCharacterFamily(characterName);
			// Group names are built as family, underscore, audio name. If that group is not
			// registered, the fallbacks are tried in array order and the first registered one
			// plays. If none is registered, nothing plays.
			string itemName = characterFamily + "_" + voiceOverEvent.AudioName;

			if (Branevia.Sound.DoctorAudio.HasRegisteredSoundGroup(itemName))
			{
				Branevia.Sound.DoctorAudio.Play2D(itemName);
			}
			else if (voiceOverEvent.AudioFallbacks != null)
			{
				for (int i=0; i < voiceOverEvent.AudioFallbacks.Length; i++)
				{
					itemName = characterFamily + "_" + voiceOverEvent.AudioFallbacks[i];
					if (Branevia.Sound.DoctorAudio.HasRegisteredSoundGroup(itemName))
					{
						Branevia.Sound.DoctorAudio.Play2D(itemName);
						break;
					}
				}
			}
		}

		/// <inheritdoc />
		public void Stop(string audioId)
		{
			Branevia.Sound.DoctorAudio.Stop(audioId);
		}

		/// <inheritdoc />
		public void StopAll()
		{
			Branevia.Sound.DoctorAudio.StopAllSounds();
		}
	}
}
