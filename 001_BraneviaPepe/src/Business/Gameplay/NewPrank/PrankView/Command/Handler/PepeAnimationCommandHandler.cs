/*
 * Parses each animation-event command into words, handles the vfx command directly, and hands
 * every other command to the processor registered under its first word, with the remaining words
 * as arguments. The processors are created once here and share the same view manager, and Dispose
 * releases them. An empty command does nothing, and an unknown one throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.NewPrank.Exceptions.PrankView;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Audio;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Command.Processor;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.CommandHandler;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.CommandHandler.CommandProcessors;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Scene;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Command.Handler
{
    /// <summary>
    /// Runs the commands that the battle's animation events send, e.g. "play attacker idle",
    /// "damage 1" or "vfx HIT_01 defender": the first word picks the command processor, the other
    /// words are its arguments.
    /// </summary>
    public class PepeAnimationCommandHandler : IAnimationCommandHandler
    {
        private static readonly char[] _separators = { ' ' };

        private readonly IPrankViewManager _prankViewManager;
        private readonly Dictionary<string, ICommandProcessor> _processors;

        public PepeAnimationCommandHandler(ISceneView sceneView, IAudioView audioView, IPrankViewManager prankViewManager)
        {
            _prankViewManager = prankViewManager;
            // Keys match regardless of case, so "Play", "PLAY" and "play" reach the same
            // processor.
            _processors = new Dictionary<string, ICommandProcessor>(StringComparer.OrdinalIgnoreCase)
            {
                { "audio", new AudioCommandProcessor(audioView, prankViewManager) },
                { "camerashake", new CameraShakeCommandProcessor(prankViewManager) },
                { "damage", new DamageCommandProcessor(prankViewManager) },
                { "damagedelayed", new DamageDelayedCommandProcessor(prankViewManager) },
                { "endclip", new EndClipCommandProcessor(prankViewManager) },
                { "enter", new EnterCommandProcessor(prankViewManager) },
                { "fade", new FadeCommandProcessor() },
                { "follow", new FollowCommandProcessor(prankViewManager) },
                { "glide", new GlideCommandProcessor(prankViewManager) },
                { "leap", new LeapCommandProcessor(sceneView, prankViewManager) },
                { "play", new PlayCommandProcessor(prankViewManager) },
                { "prank", new PrankCommandProcessor(prankViewManager) },
                { "reaction", new ReactionCommandProcessor(prankViewManager) },
                { "show", new ShowCommandProcessor(prankViewManager) }
            };
        }

        public void HandleCommand(string command, ISceneObject sender)
        {
            // Splitting on spaces with empty entries removed makes repeated or leading spaces
            // harmless: "  play  attacker idle" gives play, attacker, idle.
            string[] words = command.Split(_separators, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return;
            }

            List<string> args = words.Skip(1).ToList();

            // "vfx ID [HELPER]" plays an effect at a helper, by default at the sender.
            if (string.Equals(words[0], "vfx", StringComparison.OrdinalIgnoreCase) && args.Count > 0)
            {
                // "vfx HIT_01 defender" plays the effect at helper defender. "vfx HIT_01" plays it
                // at the sender's Identifier, or with a null helper when there is no sender. Words
                // after the helper are ignored.
                string helperId = args.Count > 1 ? args[1] : sender?.Identifier;
                _prankViewManager.PlayVfx(args[0], helperId);
                return;
            }

            // A bare "vfx" with no arguments reaches this lookup and, having no processor, throws
            // like any unknown command.
            if (!_processors.TryGetValue(words[0], out ICommandProcessor processor))
            {
                throw new PrankViewException("[PepeAnimationCommandHandler] Unknown command: '" + command + "'");
            }

            // The processor receives the arguments without the command word, for example attacker
            // and idle for "play attacker idle".
            processor.ExecuteCommand(args, sender);
        }

        public void Dispose()
        {
            foreach (ICommandProcessor processor in _processors.Values)
            {
                processor.Dispose();
            }

            // Once the dictionary is cleared, any later command other than vfx throws as unknown.
            _processors.Clear();
        }
    }
}
