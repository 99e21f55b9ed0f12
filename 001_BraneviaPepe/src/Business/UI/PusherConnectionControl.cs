/*
 * Keeps the alliance chat channel live across app pauses. Going into pause sets a static flag.
 * Coming back runs a coroutine that unsubscribes from the alliance channel, disconnects the client
 * and subscribes again. Requests that arrive during a refresh are merged into one more pass after
 * the current one ends.
 */
using System.Collections;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Model;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI
{
    public class PusherConnectionControl : MonoBehaviour
    {
        /// <summary>
        /// Set on every pause. Nothing here clears it.
        /// </summary>
        public static bool NeedToReloadChat = false;
        
        private void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                NeedToReloadChat = true;
                return;
            }
            
            RefreshAlliancePusherChannel();
        }

        private Coroutine _refreshAlliancePusherChannelCoroutine;
        private bool _isRunningRefreshAlliancePusherChannel;
        private bool _repeatRefreshAlliancePusherChannel;
        
        [ContextMenu("Run_RefreshAlliancePusherChannel")]
        private void RefreshAlliancePusherChannel()
        {
            if (!ChatFacade.IsPusherStarted())
            {
                return;
            }
            
            var allianceFacade = ServiceFactory.Instance.Resolve<AllianceFacade>();

            if (!allianceFacade.IsPlayerInAlliance())
            {
                allianceFacade.ProcessPlayerAlliance();
            }

            if (!allianceFacade.IsPlayerInAlliance())
            {
                return;
            }

            var chatFacade = ServiceFactory.Instance.Resolve<ChatFacade>();
            var allianceChannelId = chatFacade.GetChannelName(EChatChannelType.Alliance, allianceFacade.PlayerItemAlliance.AllianceId);
            if (string.IsNullOrEmpty(allianceChannelId))
            {
                return;
            }

            // Instead of starting a second coroutine, a refresh that is already running is marked
            // to repeat once it ends.
            if (_isRunningRefreshAlliancePusherChannel)
            {
                _repeatRefreshAlliancePusherChannel = true;
                return;
            }

            if (_refreshAlliancePusherChannelCoroutine != null)
            {
                StopCoroutine(_refreshAlliancePusherChannelCoroutine);
            }

            _refreshAlliancePusherChannelCoroutine = StartCoroutine(RefreshAlliancePusherChannelCoroutine(chatFacade, allianceChannelId));
        }

        /// <summary>
        /// The running flag is cleared only when a pass ends without a pending repeat. The repeat
        /// reuses the channel id captured by the first call.
        /// </summary>
        private IEnumerator RefreshAlliancePusherChannelCoroutine(ChatFacade chatFacade, string allianceChannelId)
        {
            _isRunningRefreshAlliancePusherChannel = true;
            
            yield return chatFacade.UnsubscribeFromChannelCoroutine(allianceChannelId,true);
           
            ChatFacade.DisconnectPusherClient();
            
            yield return chatFacade.SubscribeToChannelCoroutine(allianceChannelId);

            if (_repeatRefreshAlliancePusherChannel)
            {
                _repeatRefreshAlliancePusherChannel = false;
                yield return RefreshAlliancePusherChannelCoroutine(chatFacade, allianceChannelId);
            }
            else
            {
                _isRunningRefreshAlliancePusherChannel = false;
            }
        }
    }
}
