/*
 * Turns chat messages into text ready for display. ChatMessage holds the raw message, either a
 * player message or a system message with a deep link, a background colour and template
 * parameters. ToChatMessageData builds a ChatMessageData, whose constructor asks ChatMessageFormat
 * for the formatted owner name and body and parses the colour string. ChatMessageFormat takes each
 * format string from localization and falls back to a built-in pattern when no translation exists.
 * System message bodies are a localized template filled with localized parameters, and
 * ChatMessageBody reports whether that formatting succeeded.
 */
using Branevia.Pepe.Common.Localization;
using System.Collections.Generic;
using System;
using System.Linq;
using Branevia.Pepe.Common.Util;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Model
{
    public struct ChatMessage
    {
        /// <summary>
        /// The player id.
        /// </summary>
        public readonly string PlayerId;
        
        /// <summary>
        /// The message content.
        /// </summary>
        public readonly string Message;
        
        /// <summary>
        /// The server time when the message has been sent.
        /// </summary>
        public readonly long Timestamp;

        /// <summary>
        /// Where the chat message came from.
        /// </summary>
        public readonly ChatMessageType ChatMessageType;

        /// <summary>
        /// The player name
        /// </summary>
        public readonly string PlayerName;
        
        /// <summary>
        /// The SCMD DeepLink
        /// </summary>
        public readonly string DeepLink;

        /// <summary>
        /// The SCMD background color string in the following format: "#RRGGBB"
        /// </summary>
        public readonly string BackgroundColorString;
        
        /// <summary>
        /// The SCMD parameters to be used in localizing the message
        /// </summary>
        public readonly List<string> SystemMessageParameters;

        /// <summary>
        /// Set to a fresh random GUID by every constructor, so each instance gets its own id; it is
        /// the only field that is not readonly, and ToChatMessageData does not pass it on.
        /// </summary>
        public string ClientGuid;
        
        /// <summary>
        /// Player-message constructor: no deep link (empty string), no background colour and no
        /// system parameters.
        /// </summary>
        public ChatMessage(string playerId, string message, long timestamp, ChatMessageType chatMessageType, string playerName)
        {
            PlayerId = playerId;
            Message = message;
            Timestamp = timestamp;
            ChatMessageType = chatMessageType;
            PlayerName = playerName;
            DeepLink = string.Empty;
            BackgroundColorString = null;
            SystemMessageParameters = null;
            ClientGuid = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// System-message constructor: it runs the player constructor first, which also assigns
        /// ClientGuid, and then overwrites the system fields.
        /// </summary>
        public ChatMessage(string playerId, string message, long timestamp, ChatMessageType chatMessageType, string deepLink, string backgroundColorString, List<string> systemMessageParameters) : this(playerId, 
            message, timestamp, chatMessageType, string.Empty)
        {
            // The sender name is the first template parameter; a null list gives an empty string,
            // and an empty list gives null through FirstOrDefault.
            PlayerName = systemMessageParameters != null ? systemMessageParameters.FirstOrDefault() : string.Empty;
            DeepLink = deepLink;
            BackgroundColorString = backgroundColorString;
            SystemMessageParameters = systemMessageParameters;
        }

        /// <summary>
        /// With isBalloon set, the body of a non-system message holds only the message text,
        /// without the player name.
        /// </summary>
        public ChatMessageData ToChatMessageData(LocalizationService localizationService, bool isBalloon = false)
        {
            return new ChatMessageData(ChatMessageType, PlayerId, Timestamp, PlayerName, Message, DeepLink, 
                BackgroundColorString, SystemMessageParameters, localizationService, isBalloon);
        }
    }

    public struct ChatMessageData
    {
        /// <summary>
        /// Where the chat message came from.
        /// </summary>
        public readonly ChatMessageType ChatMessageType;

        /// <summary>
        /// The player id.
        /// </summary>
        public readonly string PlayerId;
        
        /// <summary>
        /// The server time when the message has been sent.
        /// </summary>
        public readonly long Timestamp;

        /// <summary>
        /// The player name.
        /// </summary>
        public readonly string PlayerName;
        
        /// <summary>
        /// The name of the Player properly formatted.
        /// </summary>
        public readonly string PlayerNameFormatted;
        
        /// <summary>
        /// The Body of the message.
        /// </summary>
        public readonly ChatMessageBody MessageBody;
        
        /// <summary>
        /// The SMCD Deeplink
        /// </summary>
        public readonly string DeepLink;

        /// <summary>
        /// The SCMD background color string in the following format: "#RRGGBB"
        /// </summary>
        public readonly Color? BackgroundColor;

        public ChatMessageData(ChatMessageType chatMessageType, string playerId, long timestamp, string playerName, string message, string deepLink, string backgroundColorString, List<string> systemMessageParameters, LocalizationService localizationService, bool isBalloon)
        {
            ChatMessageType = chatMessageType;
            PlayerId = playerId;
            Timestamp = timestamp;
            PlayerName = playerName;
            // The owner's format depends on the message type: system, the local player, or any
            // other player.
            PlayerNameFormatted = ChatMessageFormat.GetMessageOwner(ChatMessageType == ChatMessageType.SystemMessage, ChatMessageType == ChatMessageType.LocalPlayerMessage, PlayerName, localizationService);
            MessageBody = ChatMessageFormat.GetMessageBody(ChatMessageType == ChatMessageType.SystemMessage, PlayerName, message, localizationService, systemMessageParameters, isBalloon);
            DeepLink = deepLink;
            // Messages built with the player constructor carry a null colour string, so for them
            // this resolves to null without logging.
            BackgroundColor = GetSystemMsgBgColor(backgroundColorString, chatMessageType == ChatMessageType.SystemMessage, message);
        }

        /// <summary>
        /// Returns the parsed colour, or null when the string is missing or not valid HTML colour
        /// syntax; the error is logged only for system messages.
        /// </summary>
        private static Color? GetSystemMsgBgColor(string backgroundColorString, bool isSystemMessage, string message)
        {
            if (!ColorUtility.TryParseHtmlString(backgroundColorString, out var backgroundColor))
            {
                if (isSystemMessage)
                    Debug.LogErrorFormat(DebugLogHelper.FormatWithMethodCalls(
                        "[SystemMessage] Invalid BackgroundColor string! BackgroundColor = '{0}' | message = '{1}'"),
                        backgroundColorString, message);

                return null;
            }

            return backgroundColor;
        }
    }
    
    public static class ChatMessageFormat
    {
        public static string GetMessageOwner(bool isSystemMessage, bool isLocalMessage, string playerName, LocalizationService localizationService)
        {
            // A null or empty name yields an empty owner string, and no format is looked up.
            if (string.IsNullOrEmpty(playerName)) return string.Empty;

            string messageOwnerFormat;
            if (!isSystemMessage)
            {
                messageOwnerFormat = isLocalMessage
                    ? GetDefaultOwnerFormatPlayer(localizationService)
                    : GetDefaultOwnerFormatAllies(localizationService);
            }
            else
            {
                messageOwnerFormat = GetDefaultSystemMsgOwnerFormat(localizationService);
            }

            // Example with the fallback formats: a local player named p1 becomes
            // "<color=red>[p1]</color>", another player becomes the same in blue, and a system
            // sender becomes "[p1]".
            return string.Format(messageOwnerFormat, playerName);
        }
        
        public static ChatMessageBody GetMessageBody(bool isSystemMessage, string playerName, string message, LocalizationService localizationService, List<string> systemMessageParameters, bool isBalloon = false)
        {
            // System messages ignore isBalloon and playerName; their body comes only from the
            // template and its parameters.
            if (isSystemMessage)
                return GetSystemMessageBody(message, systemMessageParameters, localizationService);

            if (isBalloon)
            {
                var ballonMessageFormat = GetDefaultBalloonMessageFormat(localizationService);
                return new ChatMessageBody(string.Format(ballonMessageFormat, message), true);
            }

            var messageFormat = GetDefaultChatMessageFormat(localizationService);
            // With the fallback format, player p1 sending "hi" gives "[p1] hi".
            return new ChatMessageBody(string.Format(messageFormat, playerName, message), true);
        }
        
        /// <summary>
        /// The message text is a localization key for the template and each parameter is also
        /// localized before being inserted as {0}, {1} and so on; a null list gives no parameters.
        /// </summary>
        private static ChatMessageBody GetSystemMessageBody(string message, List<string> systemMessageParameters, LocalizationService localizationService)
        {
            var format = localizationService.Localize(message);
            var count = systemMessageParameters?.Count ?? 0;
            var args = new object[count];
            for (var i = 0; i < count; i++)
                args[i] = localizationService.Localize(systemMessageParameters[i]);
			
            // string.Format throws if the template refers to more parameters than were given; for
            // example "{0} won {1}" with one parameter ends here in the empty, invalid body below.
            try
            {
                return new ChatMessageBody(string.Format(format, args), true);
            }
            catch (Exception)
            {
                // ignored
            }

            // This is the only path that produces a body with IsValid false.
            return new ChatMessageBody(string.Empty, false);
        }

        private static string GetDefaultBalloonMessageFormat(LocalizationService localizationService)
        {
            return GetChatStringFormat("default_balloon_msg_format", "{0}", localizationService);
        }

        private static string GetDefaultChatMessageFormat(LocalizationService localizationService)
        {
            return GetChatStringFormat("default_chat_msg_format", "[{0}] {1}", localizationService);
        }

        private static string GetDefaultSystemMsgOwnerFormat(LocalizationService localizationService)
        {
            return GetChatStringFormat("default_system_msg_sender_format", "[{0}]", localizationService);
        }

        private static string GetDefaultOwnerFormatPlayer(LocalizationService localizationService)
        {
            return GetChatStringFormat("default_chat_sender_format_player", "<color=red>[{0}]</color>", localizationService);
        }

        private static string GetDefaultOwnerFormatAllies(LocalizationService localizationService)
        {
            return GetChatStringFormat("default_chat_sender_format_allies", "<color=blue>[{0}]</color>", localizationService);
        }

        /// <summary>
        /// A translation counts as missing when it is empty or equal to the key itself; for
        /// example, if "default_chat_msg_format" localizes to itself, "[{0}] {1}" is used.
        /// </summary>
        private static string GetChatStringFormat(string localizationKey, string fallbackFormat, LocalizationService localizationService)
        {
            var localizedString = localizationService.Localize(localizationKey);
            if (!string.IsNullOrEmpty(localizedString) && localizedString != localizationKey)
            {
                return localizedString;
            }

            return fallbackFormat;
        }
    }
    
    /// <summary>
    /// Formatted message text together with whether formatting succeeded; IsValid is false only
    /// when a system template failed to format.
    /// </summary>
    public struct ChatMessageBody
    {
        public readonly string Message;
        public readonly bool IsValid;
        
        public ChatMessageBody(string message, bool isValid)
        {
            Message = message;
            IsValid = isValid;
        }
    }
}
