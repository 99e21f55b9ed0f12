/*
 * Plays end-match sound effects in sequence. Each GenericSoundMessage with the star or prize
 * identifier plays the next clip name from its own array, using a counter that is reset on enable.
 * When the end-match response arrives, the prize counter is moved forward so that the last clips
 * in the array line up with the rewards actually granted.
 */
using System;
using Branevia.Messaging;
using Branevia.Pepe.Business.UI.EndMatch;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.Audio;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.Sound.Prank
{
    public class EndMatchSfxMessageListener : MonoBehaviour
    {
        [Header("Prizes")]
        [SerializeField] private string[] _prizesSfxNames;
    
        private IAudioPlayerFacade _audioPlayerFacade;
        /// <summary>
        /// Next index into _gotStarSfxNames.
        /// </summary>
        private int _starSfxId = 0;
        /// <summary>
        /// Next index into _prizesSfxNames; it can be negative after the end-match response, see
        /// below.
        /// </summary>
        private int _prizeSfxId = 0;

        private const string _starBeingShown = "star_in";
        private const string _rewardBeingShown = "prize_item_in";

        [Header("Stars")] [SerializeField] private string[] _gotStarSfxNames = new string[3];


        private void OnEnable()
        {
            _audioPlayerFacade = ServiceFactory.Instance.Resolve<IAudioPlayerFacade>();
            _prizeSfxId = 0;
            _starSfxId = 0;
            // EndMatchService must already be registered when this component is enabled.
            ServiceFactory.Instance.Resolve<EndMatchService>().OnEndMatchRequestResponseReceived += OnEndMatchRequestResponseReceived;
            MessageRouter.AddListener<GenericSoundMessage>(OnGenericSoundMessageReceived);
        }

        private void OnDisable()
        {
            _audioPlayerFacade = null;
            ServiceFactory.Instance.Resolve<EndMatchService>().OnEndMatchRequestResponseReceived -= OnEndMatchRequestResponseReceived;
            MessageRouter.RemoveListener<GenericSoundMessage>(OnGenericSoundMessageReceived);
        }
        
        private void OnGenericSoundMessageReceived(GenericSoundMessage msg)
        {
            if (String.Equals(msg.Identifier, _starBeingShown, StringComparison.OrdinalIgnoreCase))
            {
                // Past the end of the array it logs and plays nothing, and the counter stays where
                // it is.
                if (_starSfxId >= _gotStarSfxNames.Length)
                {
                    Debug.LogErrorFormat(DebugLogHelper.FormatWithMethodCalls("Invalid index [{0}]! '_gotStarSfxNames' has only [{1}] elements. Identifier: {2}"), _starSfxId, _gotStarSfxNames.Length, msg.Identifier);
                    return;
                }

                _audioPlayerFacade.Play2D(_gotStarSfxNames[_starSfxId++]);
            }
            else if (String.Equals(msg.Identifier, _rewardBeingShown, StringComparison.OrdinalIgnoreCase))
            {
                if (_prizeSfxId >= _prizesSfxNames.Length)
                {
                    Debug.LogErrorFormat(DebugLogHelper.FormatWithMethodCalls("Invalid index [{0}]! '_prizesSfxNames' has only [{1}] elements. Identifier: {2}"), _prizeSfxId, _prizesSfxNames.Length, msg.Identifier);
                    return;
                }
            
                // Example: 5 names and 2 rewards start the counter at 3, so names 3 and 4 play.
                // With 3 names and 5 rewards it starts at -2; Max clamps the index, so name 0
                // plays for -2, -1 and 0, then name 1.
                _audioPlayerFacade.Play2D(_prizesSfxNames[Mathf.Max(_prizeSfxId++, 0)]);
            }
        }
        
        /// <summary>
        /// Offsets the prize counter by the reward count at response time, so later prize messages
        /// play the last entries.
        /// </summary>
        private void OnEndMatchRequestResponseReceived()
        {
            EndMatchService service = ServiceFactory.Instance.Resolve<EndMatchService>();
            _prizeSfxId = _prizesSfxNames.Length - service.Rewards.Count;
        }
    }
}
