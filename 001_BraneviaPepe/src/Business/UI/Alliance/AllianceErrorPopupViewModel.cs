/*
 * Picks the localization keys for the alliance error popup from the error types left on the shared
 * AllianceFacade.AllianceTempInfo, then clears them. OnShow resolves the facade once and starts
 * from the fallback header and message keys. It then applies the client error type, followed by
 * the server custom error type, so when both are set the server one wins wherever it has keys of
 * its own. Error types without dedicated keys are only logged and leave whatever pair was chosen
 * before them. The Inspector-assigned strings supply the keys, and the two public bindings carry
 * the chosen pair to the view.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.UI.Common;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.Alliance.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Business.UI.Alliance
{
	using Core.PepePlatform.Errors;
	using Frictionless;

	public class AllianceErrorPopupViewModel : ViewModel
	{
		public PropertyBinding<string> HeaderTitleLocKey;
		public PropertyBinding<string> ErrorMsgLocKey;

		/// <summary>
		/// Each header key pairs with the message key on the next line, and OnShow always writes
		/// both keys of a pair together.
		/// </summary>
		[Header ("Alliance Error Localization Keys")]
		[SerializeField] private string _errorFallbackHeaderLocKey;
		[SerializeField] private string _errorFallbackMsgLocKey;

		[SerializeField] private string _allianceNotAvailableHeaderLocKey;
		[SerializeField] private string _allianceNotAvailableMsgLocKey;
		[SerializeField] private string _allianceIsFullHeaderLocKey;
		[SerializeField] private string _allianceIsFullMsgLocKey;
		[SerializeField] private string _playerBelowMinLevelHeaderLocKey;
		[SerializeField] private string _playerBelowMinLevelMsgLocKey;
		[SerializeField] private string _errorSearchQueryMinLengthHeaderLocKey;
		[SerializeField] private string _errorSearchQueryMinLengthMsgLocKey;

		[SerializeField] private string _errorAlliancePlayerNotFoundHeaderLocKey;
		[SerializeField] private string _errorAlliancePlayerNotFoundMsgLocKey;

		[SerializeField] private string _errorAllianceInvalidKickHeaderLocKey;
		[SerializeField] private string _errorAllianceInvalidKickMsgLocKey;

		/// <summary>
		/// The chat pair stands in for the whole group of chat custom error types; there are no
		/// per-error chat keys.
		/// </summary>
		[Header ("Chat Error Localization Keys")]
		[SerializeField] private string _chatErrorFallbackHeaderLocKey;
		[SerializeField] private string _chatErrorFallbackMsgLocKey;

		private AllianceFacade _allianceFacade;

		public override void OnShow ()
		{
			// The facade is resolved lazily and kept, so the service lookup happens only on the
			// first show.
			if (_allianceFacade == null) {
				_allianceFacade = ServiceFactory.Instance.Resolve<AllianceFacade> ();
			}

			base.OnShow ();

			// The fallback pair is set first so that an unmapped error type, or a show with no
			// error at all, still displays a title and message.
			HeaderTitleLocKey.Value = _errorFallbackHeaderLocKey;
			ErrorMsgLocKey.Value = _errorFallbackMsgLocKey;

			// The client branch runs only when EClientErrorType has a value. Only
			// AllianceSearchQueryMinLength has its own keys; any other value is logged and keeps
			// the fallback.
			if (1 == (null != _allianceFacade.AllianceTempInfo.EClientErrorType ? 1 : 0)) {
				switch (_allianceFacade.AllianceTempInfo.EClientErrorType.Value) {
					case Core.PepePlatform.Errors.ServiceErrors.EClientErrorType.AllianceSearchQueryMinLength:
						HeaderTitleLocKey.Value = _errorSearchQueryMinLengthHeaderLocKey;
						ErrorMsgLocKey.Value = _errorSearchQueryMinLengthMsgLocKey;
						break;
					default:
						Debug.LogErrorFormat ("Generic Error returned from the client: EClientErrorType = {0}", _allianceFacade.AllianceTempInfo.EClientErrorType);
						break;
				}
			}

			// The server branch runs after the client one, so its keys overwrite the client pair.
			// Example: a search-length client error plus ALLIANCE_IS_FULL ends with the is-full
			// pair. With ALLIANCE_NOT_FOUND instead, the search-length pair stays, because that
			// case only logs.
			if (1 == (null != _allianceFacade.AllianceTempInfo.CustomErrorType ? 1 : 0)) {
				switch (_allianceFacade.AllianceTempInfo.CustomErrorType.Value) {
					case global::Pepe.Client.Services.Transport.error.TECustomErrorType.ALLIANCE_NOT_AVAILABLE:
						HeaderTitleLocKey.Value = _allianceNotAvailableHeaderLocKey;
						ErrorMsgLocKey.Value = _allianceNotAvailableMsgLocKey;
						break;
					case global::Pepe.Client.Services.Transport.error.TECustomErrorType.ALLIANCE_IS_FULL:
						HeaderTitleLocKey.Value = _allianceIsFullHeaderLocKey;
						ErrorMsgLocKey.Value = _allianceIsFullMsgLocKey;
						break;
					case global::Pepe.Client.Services.Transport.error.TECustomErrorType.PLAYER_BELOW_MIN_LEVEL:
						HeaderTitleLocKey.Value = _playerBelowMinLevelHeaderLocKey;
						ErrorMsgLocKey.Value = _playerBelowMinLevelMsgLocKey;
						break;
					case global::Pepe.Client.Services.Transport.error.TECustomErrorType.ALLIANCE_PLAYER_NOT_FOUND:
						HeaderTitleLocKey.Value = _errorAlliancePlayerNotFoundHeaderLocKey;
						ErrorMsgLocKey.Value = _errorAlliancePlayerNotFoundMsgLocKey;
						break;
					case global::Pepe.Client.Services.Transport.error.TECustomErrorType.ALLIANCE_INVALID_KICK:
						HeaderTitleLocKey.Value = _errorAllianceInvalidKickHeaderLocKey;
						ErrorMsgLocKey.Value = _errorAllianceInvalidKickMsgLocKey;
						break;
					// Every chat failure type collapses onto the single chat fallback pair and is
					// also logged.
					case global::Pepe.Client.Services.Transport.error.TECustomErrorType.CHAT_MALFORMED_INTERNAL_MSG:
					case global::Pepe.Client.Services.Transport.error.TECustomErrorType.CHAT_SEND_FAILED:
					case global::Pepe.Client.Services.Transport.error.TECustomErrorType.CHAT_NOT_WELL_FORMED_BODY_MSG:
					case global::Pepe.Client.Services.Transport.error.TECustomErrorType.CHAT_XMLOBJECT_NOT_WELL_FORMED_EXCEPTION:
					case global::Pepe.Client.Services.Transport.error.TECustomErrorType.CHAT_MALFORMED_BODY_MSG_EXCEPTION:
					case global::Pepe.Client.Services.Transport.error.TECustomErrorType.CHAT_UNKNOWN_EXCEPTION:
					case global::Pepe.Client.Services.Transport.error.TECustomErrorType.CHAT_UPDATE_ALLIANCE_ADMINS_IDS_FAILED:
						HeaderTitleLocKey.Value = _chatErrorFallbackHeaderLocKey;
						ErrorMsgLocKey.Value = _chatErrorFallbackMsgLocKey;

						Debug.LogErrorFormat ("Chat Error returned from the server: TECustomErrorType = {0}", _allianceFacade.AllianceTempInfo.CustomErrorType);
						break;
					// These alliance errors have no keys of their own. They are logged, and the
					// popup shows the pair set earlier.
					case global::Pepe.Client.Services.Transport.error.TECustomErrorType.ALLIANCE_ALREADY_RESOLVED:
					case global::Pepe.Client.Services.Transport.error.TECustomErrorType.ALLIANCE_IS_FREE_TO_JOIN:
					case global::Pepe.Client.Services.Transport.error.TECustomErrorType.ALLIANCE_ALREADY_A_MEMBER:
					case global::Pepe.Client.Services.Transport.error.TECustomErrorType.ALLIANCE_ADMIN_NOT_QUEST:
					case global::Pepe.Client.Services.Transport.error.TECustomErrorType.GENERIC_ACCESS_DENIED:
					case global::Pepe.Client.Services.Transport.error.TECustomErrorType.ALLIANCE_PLAYER_NOT_AllOWED_TO_UPDATE:
					case global::Pepe.Client.Services.Transport.error.TECustomErrorType.ALLIANCE_PLAYER_NOT_AllOWED_TO_UPDATE_POLICY:
					case global::Pepe.Client.Services.Transport.error.TECustomErrorType.ALLIANCE_PLAYER_IS_NOT_MEMBER:
					case global::Pepe.Client.Services.Transport.error.TECustomErrorType.ALLIANCE_USER_IS_NOT_ADMIN:
					case global::Pepe.Client.Services.Transport.error.TECustomErrorType.ALLIANCE_USER_IS_ADMIN:
					case global::Pepe.Client.Services.Transport.error.TECustomErrorType.ALLIANCE_POLICY_NOT_SUPPORTED:
					case global::Pepe.Client.Services.Transport.error.TECustomErrorType.GENERIC_ACCESS_DENIED_TO_ALLIANCE:
					case global::Pepe.Client.Services.Transport.error.TECustomErrorType.ALLIANCE_NOT_FOUND:
						Debug.LogErrorFormat ("Alliance Error returned from the server: TECustomErrorType = {0}", _allianceFacade.AllianceTempInfo.CustomErrorType);
						break;
					// Unlisted custom types also keep the earlier pair; only the log wording
					// separates them from the known alliance group.
					default:
						Debug.LogErrorFormat ("Generic Error returned from the server: TECustomErrorType = {0}", _allianceFacade.AllianceTempInfo.CustomErrorType);
						break;
				}
			}

			// Both types are null when ALLIANCE_ERROR is entered without an error notification.
			// The popup then shows the fallback pair, and nothing needs clearing.
			if (_allianceFacade.AllianceTempInfo.CustomErrorType == null && _allianceFacade.AllianceTempInfo.EClientErrorType == null) {
				Debug.LogError ("The ALLIANCE_ERROR state was called, but there is no TECustomErrorType or EClientErrorType assigned.");
				return;
			}

			// Clearing both types keeps the next show from reusing a stale error.
			// AllianceHeaderBaseViewModel sets them again before it switches to this state.
			_allianceFacade.AllianceTempInfo.CustomErrorType = null;
			_allianceFacade.AllianceTempInfo.EClientErrorType = null;
		}
	}
}
