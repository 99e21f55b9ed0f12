/*
 * Shows one chat message as bindable properties. SetData copies the message type, sender name,
 * body and deep link from a ChatMessageData and picks the background colour. UpdateMessageTime
 * turns the gap between server time and the message timestamp into a relative-time label. Update
 * reruns that calculation at a fixed unscaled interval so the label keeps aging while it is on
 * screen. Taps either open the sender's profile state or follow the stored deep link.
 */
using Branevia.Util;
using Branevia.Pepe.Common.MVVM;
using UnityEngine;
using Branevia.Pepe.Core.PepePlatform.Model;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Business.Manager.DeepLink;
using Branevia.Pepe.Common.Util;
using Branevia.UI.Base;
using Frictionless;
using JetBrains.Annotations;

namespace Branevia.Pepe.Business.UI.Chat
{
	public class ChatMessageViewModel : ViewModel
	{
		/// <summary>
		/// Seconds of unscaled time between age refreshes; with the default of 30, the shown age
		/// can lag by up to about half a minute.
		/// </summary>
		public float MessageTimeUpdateFrequency = 30f;
		[SerializeField]
		private Color _defaultBackgroundColor;
		public PropertyBinding<ChatMessageType> MessageType;
		public PropertyBinding<string> MessageOwner;
		public PropertyBinding<string> MessageTime;
		public PropertyBinding<string> MessageBody;
		public PropertyBinding<Color> BackgroundColor;

		private readonly LazyObject<GlobalTimeFacade> _timeFacade;
		private readonly LazyObject<LocalizationService> _localizationService;

		private ChatMessageData _chatMessageData;

		private float _updateTimer = 0;
		private string _messageDeepLink;

		/// <summary>
		/// 30 days in seconds
		/// </summary>
		private const int _maxTimeCap = 2592000;
		private const string _maxTimeCapLocKey = "over_a_month_ago";

		public ChatMessageViewModel()
		{
			_timeFacade = new LazyObject<GlobalTimeFacade>(Frictionless.ServiceFactory.Instance.Resolve<GlobalTimeFacade>);
			_localizationService = new LazyObject<LocalizationService>(Frictionless.ServiceFactory.Instance.Resolve<LocalizationService>);
		}

		public override void SetData(object data)
		{
			// Input that is not a ChatMessageData keeps the previously stored message, which is
			// then reapplied.
			if (data is ChatMessageData chatMessageData)
			{
				_chatMessageData = chatMessageData;
			}

			// When the body is invalid, every binding keeps its earlier value.
			if (!_chatMessageData.MessageBody.IsValid)
			{
				return;
			}

			MessageType.Value = _chatMessageData.ChatMessageType;
			MessageOwner.Value = _chatMessageData.PlayerNameFormatted;
			MessageBody.Value = _chatMessageData.MessageBody.Message;
			UpdateMessageTime();
			_messageDeepLink = _chatMessageData.DeepLink;
			// Only system messages that carry a colour override the background; every other
			// message uses the serialized default.
			BackgroundColor.Value = _chatMessageData.ChatMessageType == ChatMessageType.SystemMessage && _chatMessageData.BackgroundColor != null ?
				_chatMessageData.BackgroundColor.Value : _defaultBackgroundColor;
		}

		private void UpdateMessageTime()
		{
			// Integer division truncates to whole minutes before converting back to seconds, so
			// the label only changes in minute steps: 150000 ms becomes 2 minutes, which becomes
			// 120 s. A timestamp ahead of server time gives a negative value, which Mathf.Max
			// clamps to 0.
			long messageTimeMs = _timeFacade.Value.ServerTime() - _chatMessageData.Timestamp;
			int messageTimeMinutes = (int)(messageTimeMs / 60000);
			int messageTimeSeconds = Mathf.Max(0, messageTimeMinutes * 60);
			string timeMessage = TimeFormat.FormatTimeWithCap(messageTimeSeconds, _localizationService.Value, _maxTimeCap, _maxTimeCapLocKey);
			// A formatted result of exactly "0s" is shown as an empty label.
			MessageTime.Value = string.Equals(timeMessage, "0s") ? string.Empty : timeMessage;
		}

		/// <summary>
		/// Unity calls Update every frame. Unscaled delta keeps the timer running when the time
		/// scale is 0. On the frame that refreshes, the timer resets without adding that frame's
		/// delta.
		/// </summary>
		[UsedImplicitly]
		private void Update()
		{
			// update the message time almost in realtime
			if (_updateTimer >= MessageTimeUpdateFrequency)
			{
				_updateTimer = 0;
				UpdateMessageTime();
			}
			else
			{
				_updateTimer += Time.unscaledDeltaTime;
			}
		}

		public void OnPlayerNamePressed()
		{
			// Switches to the PLAYER_PROFILE UI state and passes the sender's id as its argument.
			UIManager.Instance.ChangeState("PLAYER_PROFILE", _chatMessageData.PlayerId);
		}

		public void OnMessagePressed()
		{
			// Messages without a deep link ignore taps.
			if (!string.IsNullOrEmpty(_messageDeepLink))
			{
				DeepLinkManager.Instance.OpenInternalLink(_messageDeepLink, true);
			}
		}
	}
}
