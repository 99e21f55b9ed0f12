/*
 * Drives the chat view in the editor without a server. OnShow fills the test channel with 26
 * messages, one per letter a to z; each uses its letter as player id and name and gets a lorem
 * ipsum body seeded by its index. Sending echoes the typed text back as a local player message and
 * then passes an empty string to MessageFieldChanged.
 */
using System;
using System.Linq;
using Branevia.Pepe.Core.PepePlatform.Model;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Chat
{
	/// <summary>
	/// Test for the chat MVVM for the Unity Designer
	/// </summary>
	public class TestChatViewModel : AbstractChatViewModel
	{
		protected override string _chatChannelId => "test-channel";

		public override void OnSendChatMessageClick()
		{
			// Empty input sends nothing.
			if (string.IsNullOrEmpty(MessageField.Value))
			{
				return;
			}
			ChatMessage newMessage = new ChatMessage("playerId", MessageField.Value, 1, ChatMessageType.LocalPlayerMessage, "playerName");
			ChatMessageReceived(_chatChannelId, newMessage);
			MessageFieldChanged(string.Empty);
		}

		public override void OnShow()
		{
			base.OnShow();
			string paragraph1 = "abcdefghijklmnopqrstuvwxyz";
			var source = paragraph1.Select((ch, i) => new ChatMessage($"{ch}", LoremIpsum(1, 20, 1, 3, 1, i),
				1, ChatMessageType.OtherPlayerMessage, $"{ch}"));
			ChatMessagesRefreshed(_chatChannelId, source.ToArray());
		}

		/// <summary>
		/// Picks words from the 20-word list with a System.Random seeded by seed, so each letter's
		/// body is identical on every run. The sentence and word counts are drawn once and reused
		/// for every sentence. Next(n) returns 0 to n-1, so arguments 1,20,1,3 give 2 to 3
		/// sentences of 2 to 20 words each. Each sentence ends with ". ".
		/// </summary>
		private static string LoremIpsum(int minWords, int maxWords, int minSentences, int maxSentences, int numParagraphs, int seed)
		{
			string[] words = { "lorem", "ipsum", "dolor", "sit", "amet", "consectetuer", "adipiscing", "elit", "sed", "diam", "nonummy", "nibh", "euismod", "tincidunt", "ut", "laoreet", "dolore", "magna", "aliquam", "erat" };
			System.Random rand = new System.Random(seed);
			int numSentences = rand.Next(maxSentences - minSentences) + minSentences + 1;
			int numWords = rand.Next(maxWords - minWords) + minWords + 1;
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			for (int p = 0; p < numParagraphs; p++)
			{
				for (int s = 0; s < numSentences; s++)
				{
					for (int w = 0; w < numWords; w++)
					{
						if (w > 0) { result.Append(" "); }
						result.Append(words[rand.Next(words.Length)]);
					}
					result.Append(". ");
				}
			}
			return result.ToString();
		}
	}
}
