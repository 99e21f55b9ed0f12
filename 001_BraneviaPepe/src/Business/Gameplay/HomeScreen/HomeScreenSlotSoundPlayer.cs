/*
 * Plays a 2D sound when the sibling home screen slot is clicked. The clip is the click sound when
 * the slot reports itself unlocked, and the locked sound otherwise.
 */
using Branevia.Pepe.Core.Audio;

using Frictionless;

using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.HomeScreen
{
    [RequireComponent(typeof(BaseHomeScreenSlot))]
    public class HomeScreenSlotSoundPlayer : MonoBehaviour
    {
        [SerializeField] private string _clickSoundName;
        [SerializeField] private string _lockedSoundName;

        private BaseHomeScreenSlot _slot;
        private IAudioPlayerFacade _audioFacade;

        private void Start()
        {
            _audioFacade = ServiceFactory.Instance.Resolve<IAudioPlayerFacade>();
            _slot = GetComponent<BaseHomeScreenSlot>();
            // The handler is attached in Start, so clicks raised before Start runs play nothing.
            _slot.OnClick += OnClick;
        }

        private void OnClick()
        {
            PlaySound(_slot.IsUnlocked() ? _clickSoundName : _lockedSoundName);
        }

        private void PlaySound(string soundName)
        {
            // A missing facade or an empty sound name silently skips playback.
            if (_audioFacade != null && !string.IsNullOrEmpty(soundName))
            {
                _audioFacade.Play2D(soundName, false);
            }
        }
    }
}
