using Frictionless;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Branevia.Pepe.Core.Audio
{
    /// <inheritdoc cref="BaseSoundPlayer" />
    /// <summary>
    /// MonoBehaviour meant to be always attached to a button or a thing that could use an eventTrigger so the click sound must be played
    /// </summary>
    [UsedImplicitly]
	public class ButtonClickSoundPlayer : BaseSoundPlayer, IPointerClickHandler, ISelectHandler
	{
		[SerializeField, UsedImplicitly, Tooltip("")] 
        private EButtonClickSoundPlayerType _buttonClickSoundPlayerType;

		[SerializeField, UsedImplicitly, Tooltip("The sound played on click when the button is disabled.")] 
        private string _deactivatedSoundName;
		
		[SerializeField, UsedImplicitly, Tooltip("The enabled state of this object defines which sound must be played.")] 
        private GameObject _activeStateObject;

		[SerializeField, UsedImplicitly] 
        private ESoundPlayerInputType _inputType;

		private IAudioPlayerFacade _audioFacade;
		private Selectable _selectable;


		/// <inheritdoc />
        /// <summary>
        /// Find the reference in the Awake for performance
        /// </summary>
        [UsedImplicitly]
		private void Awake()
        {
            _selectable = GetComponent<Selectable>();
        }

        /// <inheritdoc />
        /// <summary>
        /// Resolve the Sound Facade before trying to play a sound
        /// </summary>
        [UsedImplicitly]
		private void OnEnable()
        {
            // Resolved on every enable and cleared on disable, so a disabled object never plays a
            // click.
            _audioFacade = ServiceFactory.Instance.Resolve<IAudioPlayerFacade>(true);
        }

        /// <inheritdoc />
        /// <summary>
        /// When disabled, clears the reference
        /// </summary>
        [UsedImplicitly]
		private void OnDisable()
        {
            _audioFacade = null;
        }

		/// <inheritdoc />
		public void OnPointerClick(PointerEventData eventData)
		{
			if (_inputType != ESoundPlayerInputType.OnClick)
			{
				return;
			}

			PlaySound();
		}

		/// <inheritdoc />
		public void OnSelect(BaseEventData eventData)
		{
			if (_inputType != ESoundPlayerInputType.OnSelect)
			{
				return;
			}

			PlaySound();
		}

		private void PlaySound()
		{
			// Clicks on a Selectable that is not interactable are silent, even in the two-state
			// mode.
			if (_audioFacade == null || (_selectable != null && _selectable.interactable == false))
			{
				return;
			}

			if (_buttonClickSoundPlayerType == EButtonClickSoundPlayerType.Basic)
			{
				_audioFacade.Play2D(_soundName, false);
			}
			else
			{
				if (_activeStateObject == null)
				{
					Debug.LogWarning("[ButtonClickSoundPlayer] '_activeStateObject' isn't set!", gameObject);
					return;
				}

				// The active state of the object, not the button, picks the sound: active uses
				// _soundName, inactive uses _deactivatedSoundName.
				_audioFacade.Play2D(_activeStateObject.activeSelf ? _soundName : _deactivatedSoundName, false);
			}
		}
    }
}
