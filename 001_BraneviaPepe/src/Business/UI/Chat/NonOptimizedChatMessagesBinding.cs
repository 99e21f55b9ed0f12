using System.Collections;
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Model;
using Branevia.Pepe.Business.UI.Chat;
using Branevia.Pepe.Common.MVVM;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.Pepe.Business.UI.Chat
{
	/// <summary>
	/// This is the not-optimized version of the <see cref="ChatScrollableBinding"/>
	/// This should be only used when there are a few number of chat messages
	/// </summary>
	[RequireComponent(typeof(ScrollRect))]
	public class NonOptimizedChatMessagesBinding : Binding
	{
		public ChatMessageViewModel ChatPrefab;
		/// <summary>
		/// Both a full list load and the live trimming keep at most this many rows.
		/// </summary>
		public int MaxChatMessages = 50;
		private readonly List<ChatMessageViewModel> _chatPrefabList;
		private readonly List<ChatMessageData> _chatMessages;
		private ScrollRect _scrollRect;
		private bool _moveToBottomOnEnable;

		public NonOptimizedChatMessagesBinding()
		{
			_chatPrefabList = new List<ChatMessageViewModel>();
			_chatMessages = new List<ChatMessageData>();
		}

		protected override void Awake()
		{
			base.Awake();
			_scrollRect = GetComponent<ScrollRect>();
			//This component requires the prefab to be not active. If prefab is inactive all the childs will be inactive too
			if (ChatPrefab.gameObject.activeSelf)
			{
				ChatPrefab.gameObject.SetActive(false);
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			// this is to force the scroll down when the game object is coming from an inactive state
			if (_moveToBottomOnEnable)
			{
				_moveToBottomOnEnable = false;
				MoveChatToBottom();
			}
		}

		protected override void SetValue(object obj)
		{
			base.SetValue(obj);
			if(obj == null)
			{
				return;
			}
			int chatMessagesCount = _chatMessages.Count;
			// One message's share of the scroll range; with 10 messages the view counts as near
			// the bottom at 0.1 or less.
			float scrollDiffValue = 1f / chatMessagesCount;
			// The position is read before new rows are added, so it reflects where the player was
			// looking.
			bool isBelowEnoughOnChat = _scrollRect.verticalNormalizedPosition <= scrollDiffValue || _chatPrefabList.Count <= 0;
			//initial value is a list of messages
			if (obj is IList<ChatMessageData> messages)
			{
				ClearChat();
				// Only the newest MaxChatMessages are shown; 80 messages with a cap of 50 start at
				// index 30.
				int i = Mathf.Max(0, messages.Count - MaxChatMessages);
				for (; i < messages.Count; i++)
				{
					AddMessage(messages[i]);
				}
			}
			//value is only one message coming from the server
			if (obj is ChatMessageData newMessage)
			{
				// The player's own message always scrolls down, even when reading older history.
				isBelowEnoughOnChat = isBelowEnoughOnChat || newMessage.ChatMessageType == ChatMessageType.LocalPlayerMessage;
				AddMessage(newMessage);
			}
			
			//only scroll of the player is sending a message
			if (isBelowEnoughOnChat)
			{
				MoveChatToBottom();
			}
		}

		private void MoveChatToBottom()
		{
			if (gameObject.activeInHierarchy)
			{
				StartCoroutine(MoveChatToBottomCR());
			}
			else
			{
				// Scrolling an inactive object cannot run a coroutine, so it is deferred until
				// OnEnable.
				_moveToBottomOnEnable = true;
			}
		}

		private IEnumerator MoveChatToBottomCR()
		{
			//we need to wait until this script have ran the MonoBehaviour methods like Awake/Start/OnEnable
			yield return null;
			_scrollRect.verticalNormalizedPosition = 0;
		}

		private void AddMessage(ChatMessageData messageData)
		{
			ChatMessageViewModel prefab = ChatPrefab;
			var instance = Instantiate(prefab, _scrollRect.content);
			// The prefab is kept inactive, so each copy must be turned on before use.
			instance.gameObject.SetActive(true);
			instance.SetData(messageData);
			instance.name = messageData.PlayerName;
			_chatMessages.Add(messageData);
			_chatPrefabList.Add(instance);

			//Only for optimization we delete the oldest
			if (_chatPrefabList.Count > MaxChatMessages)
			{
				Destroy(_chatPrefabList[0].gameObject);
				_chatPrefabList.RemoveAt(0);
			}
		}

		private void ClearChat()
		{
			for (int i = 0; i < _chatPrefabList.Count; i++)
			{
				Destroy(_chatPrefabList[i].gameObject);
			}
			_chatMessages.Clear();
			_chatPrefabList.Clear();
		}
	}
}
