/*
 * Plays child audio sources by a hashed name and starts background music and ambience once a scene
 * has loaded. Start registers the static instance, and Instance stays null until then. When the
 * load comes from the GameLoading state, playback waits for the loading screen to fade out.
 * Otherwise it starts at once.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Loading;
using Branevia.Pepe.Business.Management;
using UnityEngine;


namespace Branevia.Pepe.Business.Gameplay.CityBuilding
{
    public class SoundManager : MonoBehaviour
    {
        public static SoundManager Instance => _instance;
        /// <summary>
        /// Holds Animator.StringToHash of each source's object name, at the same index as the
        /// matching entry in _sounds.
        /// </summary>
        private int[] _names;
        
        private AudioSource[] _sounds;
        
        [SerializeField]
        private Transform _ambienceSoundsTransform;

        [SerializeField]
        private AudioSource _bgmSource;
        
        private static SoundManager _instance;
        
        private void Start()
        {
            _instance = this;
            _sounds = GetComponentsInChildren<AudioSource>();
            _names = new int[_sounds.Length];
            for (int i = 0; i < _sounds.Length; i++)
            {
                _names[i] = Animator.StringToHash(_sounds[i].name);
            }
            
            MessageRouter.AddListener<SceneFinishedLoadMessage>(OnSceneFinishedLoad);
        }

        private void OnDestroy()
        {
            MessageRouter.RemoveListener<SceneFinishedLoadMessage>(OnSceneFinishedLoad);
            _instance = null;
        }
        
        public void PlayAmbiences()
        {
            // Children are fetched on each call, so ambience sources added after Start are also
            // played.
            AudioSource[] ambiences = _ambienceSoundsTransform.GetComponentsInChildren<AudioSource>();
            for (int i = 0; i < ambiences.Length; i++)
            {
                ambiences[i].Play();
            }
        }
        
        /// <summary>
        /// soundId must be the Animator.StringToHash value of the child's name. Only the first
        /// match plays, and an unknown id does nothing.
        /// </summary>
        public void PlaySound(int soundId)
        {
            for (int i = 0; i < _sounds.Length; i++)
            {
                if (_names[i] == soundId)
                {
                    _sounds[i].Play();
                    break;
                }
            }   
        }

        private void OnSceneFinishedLoad(SceneFinishedLoadMessage message)
        {
            if (message.OldState == GameState.GameLoading)
            {
                // The listener is added here rather than in Start, so fade-out messages only
                // trigger sounds after a load from GameLoading.
                MessageRouter.AddListener<LoadingScreenFadeOutMessage>(OnLoadingScreenFadeOut);
            }
            else
            {
                PlayDefaultSounds();
            }
        }

        private void OnLoadingScreenFadeOut(LoadingScreenFadeOutMessage message)
        {
            // Removing the listener first makes it a one-shot, so later fades do not restart the
            // music.
            MessageRouter.RemoveListener<LoadingScreenFadeOutMessage>(OnLoadingScreenFadeOut);
            PlayDefaultSounds();
        }

        private void PlayDefaultSounds()
        {
            _bgmSource.Play();
            PlayAmbiences();
        }
    }
}
