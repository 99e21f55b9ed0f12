/*
 * Plays the configured sound through the audio service when this object is clicked, but only while
 * its Selectable is interactable. The service is looked up on each enable and dropped on disable.
 * Clicks stay silent when no IAudioPlayerFacade was registered at the time of enabling.
 */
using Frictionless;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Branevia.Pepe.Core.Audio;
using Selectable = UnityEngine.UI.Selectable;

namespace Branevia.Pepe.Common.Scripts
{
	public class ButtonClickSoundPlayer : MonoBehaviour, IPointerClickHandler
	{
		[UsedImplicitly]
		[SerializeField]
		private string _soundName;

		private IAudioPlayerFacade _audioFacade;
		private Selectable _selectable;

		[UsedImplicitly]
		private void Awake()
		{
			_selectable = GetComponent<Selectable>();
		}

		[UsedImplicitly]
		private void OnEnable()
		{
			_audioFacade = ServiceFactory.Instance.HasInstance<IAudioPlayerFacade>()
				? ServiceFactory.Instance.Resolve<IAudioPlayerFacade>()
				: null;
		}

		[UsedImplicitly]
		private void OnDisable()
		{
			_audioFacade = null;
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			if (_audioFacade == null || _selectable == null || !_selectable.interactable)
			{
				return;
			}

			_audioFacade.Play2D(_soundName, false);
		}
	}
}
