/*
 * Plays a named sound through the injected IAudioView. With one argument it plays the sound as 2D
 * audio. With two arguments it tries to play it in 3D at the world position of the scene object
 * named by the second argument. If that object or its GameObject is not found, the sound falls
 * back to 2D and a warning is logged. Any other argument count throws, and a missing audio view
 * throws before anything plays.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.Exceptions.PrankView;
using Branevia.Pepe.Business.Gameplay.NewPrank.Exceptions.PrankView.Commands;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Audio;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.CommandHandler.CommandProcessors
{
    public class AudioCommandProcessor : BaseCommandProcessor
    {
        private readonly IAudioView _audioView;

        public AudioCommandProcessor(
            IAudioView audioView,
            IPrankViewManager prankViewManager)
            : base(prankViewManager)
        {
            _audioView = audioView;
        }

        protected override void ExecuteCommand(IList<string> args)
        {
            if (args.Count == 1)
            {
                AudioCommand(args[0]);
            }
            else if (args.Count == 2)
            {
                AudioCommand(args[0], args[1]);
            }
            else
            {
                throw new InvalidCommandArgumentsException(
                    "[AudioCommandProcessor] audio", args);
            }
        }

        /// <summary>
        /// The check runs on each call rather than in the constructor. A processor built with a
        /// null audio view therefore fails only when a sound is actually requested.
        /// </summary>
        private void CheckAudioComponent()
        {
            if (_audioView == null)
            {
                throw new PrankViewException(
                    "[AudioCommandProcessor] Trying to play audio but no audio component found.");
            }
        }

        private void AudioCommand(string audio)
        {
            CheckAudioComponent();
            _audioView.Play2DAudio(audio, false);
        }

        private void AudioCommand(string audio, string helper)
        {
            CheckAudioComponent();

            // The lookup goes straight to the manager with excludeHelpers true. It bypasses the
            // base class's role-name mapping.
            var sceneObject = _prankViewManager.GetSceneObject(helper, true);
            if (sceneObject != null && sceneObject.GameObject != null)
            {
                _audioView.Play3DAudio(
                    audio,
                    sceneObject.GameObject.transform.position,
                    false);
            }
            else
            {
                _audioView.Play2DAudio(audio, false);
                UnityEngine.Debug.LogWarningFormat(
                    "[AudioCommandProcessor] Tried to play audio on 3D object {0}, but the gameObject was not found. Playing 2D sound instead.",
                    helper);
            }
        }
    }
}
