/*
 * Routes deep links to in-game actions. Links arrive from the platform's deep-link event or
 * through OpenUri, and each one is parsed, matched by host to a processor, and turned into a
 * command that the invoker executes. The single instance is created on first access, and its
 * constructor builds the parser, the invoker and the processor table before it starts listening.
 * Block, UnBlock and Initialize only change the invoker's state.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.Pepe.Business.Manager.DeepLink.Commands;
using Branevia.Pepe.Business.Manager.DeepLink.Invoker;
using Branevia.Pepe.Business.Manager.DeepLink.Parser;
using Branevia.Pepe.Business.Manager.DeepLink.Processors;
using Frictionless;
using UnityEngine;
using Cymetec;

namespace Branevia.Pepe.Business.Manager.DeepLink
{
    public class DeepLinkManager
    {
        private static DeepLinkManager _instance;
        /// <summary>
        /// The first access runs the constructor, so link handling starts only once something
        /// touches Instance.
        /// </summary>
        public static DeepLinkManager Instance => _instance ?? (_instance = new DeepLinkManager());

        private readonly IDeepLinkParser _parser;
        private readonly IDeepLinkInvoker _invoker;
        private Dictionary<string, IDeepLinkProcessor> _processors;
        private IDeepLinkProcessor _defaultProcessor;
        
        private DeepLinkManager()
        {
            _parser = new DeepLinkParser();
            _invoker = new DeepLinkInvoker();
            
            InitializeProcessors();

            CymetecPlatform.Instance.OnDeepLinkRequested += OnDeepLinkRequested;
            // The handler is subscribed before readiness is signalled, so a link the platform
            // sends as soon as it is told it is ready already has a handler.
            CymetecPlatform.Instance.SetReadyForDeepLinks();
        }

        private void InitializeProcessors()
        {
	        _defaultProcessor = new DefaultDeepLinkProcessor();
	        
            // Keys ignore case, so the hosts "City" and "CITY" both reach the city processor.
            // Hosts missing from the table fall back to the default processor.
            _processors = new Dictionary<string, IDeepLinkProcessor>(StringComparer.OrdinalIgnoreCase)
            {
                {"city", new CityLinkProcessor()},
                {"gacha", new GachaLinkProcessor()},
                {"store", new StoreLinkProcessor()},
                {"bank", new UiStateProcessor("BANK_MANAGER_POPUP")},
                {"goals", new UiStateProcessor("DAILY_GOALS")},
                {"achievements", new UiStateProcessor("ACHIEVEMENTS")},
                {"collection", new CollectionLinkProcessor()},
                {"gamemodes", new GameModesLinkProcessor()},
                {"inbox", new InboxLinkProcessor()},
                {"unlock", new UnlockCharacterProcessor()},
                {"evolution", new CharacterEvolutionProcessor()},
                {"alliance", new AllianceLinkProcessor()},
                {"leaderboards", new LeaderboardsLinkProcessor()}
            };
        }
        
        #region Service implementation
        
        private void OnDeepLinkRequested(Uri uri)
        {
	        // A platform link that arrives before the tutorial is completed is dropped, not
	        // queued. The absolute form of the Uri is passed on for parsing.
	        if (uri != null && ServiceFactory.Instance.Resolve<TutorialFacade>().IsTutorialCompleted())
	        {
		        OpenInternalLink(uri.AbsoluteUri);
	        }
        }

        public void OpenUri(string uri)
        {
            // uri must be non-null, because StartsWith is called on it directly. Strings without
            // the internal scheme prefix go to the system URL handler.
            if (IsInternalLink(uri))
            {
                OpenInternalLink(uri);
            }
            else
            {
                OpenExternalLink(uri);
            }
        }

        public void OpenExternalLink(string url)
        {
            Application.OpenURL(url);
        }

        public bool IsInternalLink(string url)
        {
            return url.StartsWith("looneytunes://");
        }

        public void OpenInternalLink(string uri, bool ignoreTutorialCheck = false)
        {
            // Trailing carriage returns and newlines are stripped, then surrounding whitespace,
            // before parsing. A link whose parsed host is null or empty is ignored.
            var deepLinkUrl = _parser.ParseUri(uri.TrimEnd('\r', '\n').Trim());
            if (string.IsNullOrEmpty(deepLinkUrl.Host))
            {
                return;
            }

            if (!_processors.TryGetValue(deepLinkUrl.Host, out var processor))
            {
                processor = _defaultProcessor;
            }
            IDeepLinkCommand command = processor.ProcessLink(deepLinkUrl);
            // A null command from the processor means the link leads to no action.
            if (command != null)
            {
                // ignoreTutorialCheck is passed to the invoker unchanged.
                _invoker.ExecuteDeepLinkCommand(command, ignoreTutorialCheck);
            }
        }
        
        public void Block()
        {
            // Until Initialize runs, the state stays Initializing; Block and UnBlock only switch between
            // Blocked and Ready.
            if (_invoker.State != EDeepLinkInvokerState.Initializing)
            {
                _invoker.State = EDeepLinkInvokerState.Blocked;
            }
        }

        public void UnBlock()
        {
            if (_invoker.State != EDeepLinkInvokerState.Initializing)
            {
                _invoker.State = EDeepLinkInvokerState.Ready;
            }
        }

        public void Initialize()
        {
            // Only moves Initializing to Ready. Calling it again does nothing and leaves Blocked in place.
            if (_invoker.State == EDeepLinkInvokerState.Initializing)
            {
                _invoker.State = EDeepLinkInvokerState.Ready;
            }
        }

        public void Reset()
        {
            // Resetting the invoker is delegated entirely to it, and no manager state is touched.
            _invoker.Reset();
        }

        #endregion
    }
}
