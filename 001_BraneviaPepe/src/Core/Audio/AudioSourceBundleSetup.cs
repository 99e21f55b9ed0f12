using UnityEngine;
using UnityEngine.Audio;

namespace Branevia.Pepe.Core.Audio
{
	/// <summary>
	/// Simple MonoBehaviour aimed at assigning the bundle corresponding audio mixer to an AudioSources
	/// </summary>
	public class AudioSourceBundleSetup : MonoBehaviour
	{
		[SerializeField]
		private string _mixerName;

		[SerializeField]
		private bool _updateChildrenMixers;

		/// <summary>
		/// Updates the audio source audio mixer
		/// </summary>
		/// <param name="source"> source to setup </param>
		/// <param name="group"> audio mixer to pass </param>
		private void UpdateAudioSource(AudioSource source, AudioMixerGroup group)
		{
			source.outputAudioMixerGroup = group;
		}

		/// <summary>
		/// Gets the mixer group by the name
		/// </summary>
		/// <returns>matching audio group</returns>
		private AudioMixerGroup GetMixerGroup()
		{
			// An empty name falls back to the group already assigned on the source, and that
			// group's name is cached in the field.
			if (string.IsNullOrEmpty(_mixerName))
			{
				AudioSource source = GetComponent<AudioSource>();

				if (source != null && source.outputAudioMixerGroup != null)
				{
					_mixerName = source.outputAudioMixerGroup.name;
				}
				else
				{
					Debug.LogError("[AudioSourceBundleSetup::Start] _mixerName and audioSource.outputAudioMixerGroup are null");
					return null;
				}
			}

			if (AudioMixerController.Instance == null || AudioMixerController.Instance.MainAudioMixer == null)
			{
				Debug.LogError("[AudioSourceBundleSetup::Start] Game MainAudioMixer not found");
				return null;
			}

			// Only the first match is used; FindMatchingGroups matches by path, so the order of
			// similar names decides the result.
			var audioGroups = AudioMixerController.Instance.MainAudioMixer.FindMatchingGroups(_mixerName);
			if (audioGroups == null || audioGroups.Length == 0)
			{
				Debug.LogErrorFormat("[AudioSourceBundleSetup::Start] group {0} not found", _mixerName);
				return null;
			}

			return audioGroups[0];
		}

		/// <summary>
		/// Setup the Audio Source
		/// </summary>
		private void Start()
		{
			AudioMixerGroup mixerGroup = GetMixerGroup();
			if (mixerGroup == null)
			{
				return;
			}

			if (_updateChildrenMixers)
			{
				// Passing true also includes inactive children, so sources that are enabled later
				// still get the group.
				AudioSource[] audioSources = GetComponentsInChildren<AudioSource>(true);

				foreach (var source in audioSources)
				{
					UpdateAudioSource(source, mixerGroup);
				}
			}
			else
			{
				AudioSource source = GetComponent<AudioSource>();
				if (mixerGroup != null)
				{
					UpdateAudioSource(source, mixerGroup);
				}
			}
		}
	}
}
