/*
 * Drives the home-screen HUD: the home/city toggle button and its label, the notification badges,
 * one quest HUD entry, and a two-line alliance chat preview with an icon and a balloon. OnShow
 * first calls Initialize, which runs once to resolve the services and attach the feature, alliance
 * and chat handlers. It then refreshes every binding and registers message listeners that OnHide
 * removes again; the handlers attached in Initialize stay until OnDestroy. Goal and quest update
 * messages all go to OnGoalsOrQuestsUpdated, which requests the lists again and rebuilds the quest
 * HUD. Claiming the HUD quest runs a guarded sequence: the claim request, then a callback that
 * opens a rewards popup, then a close action that clears the guard and refreshes. The balloon's
 * visibility is only ever set through SetShowAllianceChatBalloon, which gates it on alliance
 * membership, the UI state and the tutorial wait flag.
 */
using Branevia.Messaging;
using Branevia.Pepe.Assets.source.Core.PepePlatform.Facade;
using Branevia.Pepe.Business.Gameplay.CharacterTasks;
using Branevia.Pepe.Business.Gameplay.CityBuilding;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.Pepe.Business.Manager.DeepLink;
using Branevia.Pepe.Business.Manager.NotificationBadge;
using Branevia.Pepe.Business.UI.CityBuilding;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Common.Util.UI;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Model;
using Branevia.Pepe.Core.PepePlatform.Services.GoalsQuests;
using Branevia.UI.Base;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.HomeScreen
{
	public class HomeWorldButtonsViewModel : ViewModel
	{
		public PropertyBinding<string> HomeWorldTextBinding;
		public PropertyBinding<IEnumerable<string>> HomeButtonNotificationText;
		public PropertyBinding<IEnumerable<string>> ClaimableTaskNotification;

		public PropertyBinding<IEnumerable<string>> ToonsNotificationBinding;
		public PropertyBinding<IEnumerable<string>> QuestsNotificationBinding;
		
		public PropertyBinding<bool> UnlockCharacterHighlightBinding;
		public PropertyBinding<bool> DisableHomeCityButton;
		public PropertyBinding<bool> CityBuilderReady;
		public PropertyBinding<bool> HomeScreenActive;

		public PropertyBinding<string> EventQuestExpirationTimer;
		
		public PropertyBinding<string> QuestHudTitle;
		public PropertyBinding<bool> QuestHudIsClaimable;
		public PropertyBinding<bool> QuestHudIsFinished;
		public PropertyBinding<bool> QuestHudIsHidden;
		public PropertyBinding<bool> QuestHudIsWaitingRequest;
		private DailyGoalOrQuestInfo _currentMainHudQuest;
		public PropertyBinding<bool> UseEventQuestIcon;

		public PropertyBinding<bool> ShowAllianceChatIcon;
		public PropertyBinding<bool> ShowAllianceChatBalloon;
		public PropertyBinding<bool> IsSystemMessage1;
		public PropertyBinding<bool> IsSystemMessage2;
		public PropertyBinding<string> ChatOwner1;
		public PropertyBinding<string> ChatOwner2;
		public PropertyBinding<string> ChatMessage1;
		public PropertyBinding<string> ChatMessage2;

		/// <summary>
		/// Localization keys for the toggle label: the world key is used while HOME is among the
		/// current states, the home key otherwise. Because they are serialized, values set on the
		/// component replace these defaults.
		/// </summary>
		[SerializeField] private string _worldButtonLocKey = "homescreen_world_button";
		[SerializeField] private string _homeButtonLocKey = "homescreen_home_button";

		/// <summary>
		/// Built before the claim request is sent, so that ClaimMainHudQuestCallback can hand it to
		/// the rewards popup.
		/// </summary>
		private RewardDropContext _questRewardDropContext;
		/// <summary>
		/// UniqueId of the last HUD quest claimed. UpdateQuestHud keeps the HUD hidden while
		/// GetMainHudQuest still returns that quest, so a just-claimed quest is not shown again.
		/// </summary>
		private string _lastClaimedQuestHudId;
		/// <summary>
		/// Set when a claim starts and cleared only in OnCloseClaimGoalPopupAction. While it is
		/// set, clicks on the quest HUD are ignored, so one quest cannot be claimed twice.
		/// </summary>
		private bool _isHandlingHudQuestClaim;
		private LocalizationService _localizationService;

		/// <summary>
		/// Makes Initialize run only once, although OnShow calls it on every show.
		/// </summary>
		private bool _initialized;

		private CharacterTaskSystem _taskSystem;
		
		private AutomaticClockHelper _expirationTimeClockHelper;

		private DailyGoalsAndQuestsFacade _dailyGoalsAndQuestsFacade;
		private InventoryFacade _inventoryFacade;
		private ChatFacade _chatFacade;
		private AllianceFacade _allianceFacade;
		/// <summary>
		/// Substring matched against UI state names. OnBeforeViewStateChange upper-cases the state
		/// before matching, while IsNotAllianceUIState matches the name as given.
		/// </summary>
		private const string _allianceState = "ALLIANCE";
		/// <summary>
		/// Name of the alliance channel set by SetupHUDChat; chat events from any other channel are
		/// ignored.
		/// </summary>
		private string _chatChannelId;
		/// <summary>
		/// Channel whose messages currently fill the preview lines. When it differs from
		/// _chatChannelId, ClearOldChatMessages blanks both lines so no message from an earlier
		/// channel stays on screen.
		/// </summary>
		private string _lastMsgSentChannelId;
		/// <summary>
		/// Set when the view moves into an alliance state; OnHide then hides the balloon and clears
		/// the flag.
		/// </summary>
		private bool _hideChatBalloonDelayed;
		/// <summary>
		/// Stops ListenAllianceChatMessages from attaching the chat handlers twice.
		/// </summary>
		private bool _listeningChatMessages;
		/// <summary>
		/// True when the alliance feature was locked at Initialize and the tutorial is enabled. It
		/// suppresses both the icon and the balloon until an alliance state is entered.
		/// </summary>
		private bool _waitingAllianceContextualBeforeShowChatIcon;

		public override void OnShow()
		{
			// Runs first because the refresh calls below use the facades it resolves.
			Initialize();
			
			base.OnShow();
			
			// The toggle button stays disabled until every region has loaded; if they are not
			// loaded yet, the coroutine polls and enables the button later.
			CityBuilderReady.Value = CityManager.AllRegionsLoaded;
			DisableHomeCityButton.Value = !CityBuilderReady.Value;

			if (!CityBuilderReady.Value)
			{
				StartCoroutine(WaitAllRegionsToLoad());
			}

			UpdateDailyGoalsAndQuestsLists();
			UpdateQuestHud();

			// These listeners exist only while the view is shown. The three goal and quest
			// messages share one handler, which takes its argument as object.
			MessageRouter.AddListener<DailyGoalsUpdatedMessage>(OnGoalsOrQuestsUpdated);
			MessageRouter.AddListener<QuestsUpdatedMessage>(OnGoalsOrQuestsUpdated);
			MessageRouter.AddListener<EventQuestsUpdatedMessage>(OnGoalsOrQuestsUpdated);

			MessageRouter.AddListener<CityEventStatusMessage>(OnCityEventStatusMessageReceived);
			MessageRouter.AddListener<TutorialFinishedMessage>(OnTutorialFinishedMessageReceived);
			MessageRouter.AddListener<InventoryItemsMessage>(OnInventoryUpdate);
			
			UIManager.Instance.OnBeforeViewStateChange += OnBeforeViewStateChange;

			// HomeScreenActive is recomputed only here, on each show.
			HomeScreenActive.Value = UIManagerUtils.IsAtUIState("HOME");

			// Fires an interstitial trigger only when exactly one of these two states is active;
			// if neither check matches, nothing fires.
			if(UIManagerUtils.IsAtCityBuilderUIStateOnly())
			{
				LeanplumInterstitial.Trigger(LeanplumInterstitial.LeanplumInterstitialTrigger.EnterCityBuilder);
			}
			else if (UIManagerUtils.IsAtHomeScreenUIStateOnly())
			{
				LeanplumInterstitial.Trigger(LeanplumInterstitial.LeanplumInterstitialTrigger.HomeScreen);
			}
			
			UpdateHomeCityToggleButton();
			UpdateDailyGoalsAndQuestsNotification();
			
			ToonsNotificationBinding.Value = InGameNotificationUtils.Format(NotificationBadgeManager.Instance.GetNotificationValue<CollectionNotificationBadgeNode>(), 3);

			UnlockCharacterHighlightBinding.Value =
				NotificationBadgeManager.Instance.GetNotificationValue<UnlockableCharactersBadgeNode>() > 0;

			// The list argument is not used by UpdateEventQuestTimer, which reads the next
			// expiration time from the facade itself, so null is enough here.
			UpdateEventQuestTimer(null);

			UpdateChatIconAndBalloonVisibility();
			// Subscribes to the alliance channel again on every show; this does nothing unless the
			// player is in an alliance.
			SetupHUDChat();
		}

		/// <summary>
		/// Runs only while the alliance feature is locked. Once the unlocker arrives, this handler
		/// is swapped for the alliance-update handler. The icon is shown at once only when the
		/// tutorial is disabled; otherwise the wait flag keeps it hidden until an alliance state is
		/// entered.
		/// </summary>
		private void OnFeatureUnlocked(FeatureUnlockedMessage message)
		{
			if (message.Feature == EPlayerItemType.AllianceUnlocker)
			{
				ShowAllianceChatIcon.Value = TutorialFacade.DisableTutorial;
				MessageRouter.RemoveListener<FeatureUnlockedMessage>(OnFeatureUnlocked);
				MessageRouter.AddListener<AllianceUpdatedMessage>(OnAllianceUpdated);
				SetupHUDChat();
			}
		}

		/// <summary>
		/// Entering a state whose upper-cased name contains ALLIANCE (for example "alliance_chat"
		/// becomes "ALLIANCE_CHAT") clears the wait flag, so later refreshes can show the icon. It
		/// also queues a balloon hide for OnHide.
		/// </summary>
		private void OnBeforeViewStateChange(string oldUIState, string newUIState, int layer, object context)
		{
			if ( !string.IsNullOrEmpty(newUIState) &&newUIState.ToUpper().Contains(_allianceState))
			{
				_waitingAllianceContextualBeforeShowChatIcon = false;
				_hideChatBalloonDelayed = true;
			}
		}

		public override void OnHide()
		{
			// The helper is disposed so it stops ticking, and it is set to null so
			// UpdateEventQuestTimer builds a new one on the next show.
			if (_expirationTimeClockHelper != null)
			{
				_expirationTimeClockHelper.Dispose();
				_expirationTimeClockHelper = null;
			}
			
			MessageRouter.RemoveListener<DailyGoalsUpdatedMessage>(OnGoalsOrQuestsUpdated);
			MessageRouter.RemoveListener<QuestsUpdatedMessage>(OnGoalsOrQuestsUpdated);
			MessageRouter.RemoveListener<EventQuestsUpdatedMessage>(OnGoalsOrQuestsUpdated);

			MessageRouter.RemoveListener<CityEventStatusMessage>(OnCityEventStatusMessageReceived);
			MessageRouter.RemoveListener<TutorialFinishedMessage>(OnTutorialFinishedMessageReceived);
			MessageRouter.RemoveListener<InventoryItemsMessage>(OnInventoryUpdate);
			
			UIManager.Instance.OnBeforeViewStateChange -= OnBeforeViewStateChange;

			if (_hideChatBalloonDelayed)
			{
				_hideChatBalloonDelayed = false;
				SetShowAllianceChatBalloon(false);
			}
			
			base.OnHide();
		}
		
		/// <summary>
		/// Removes the subscriptions that outlive OnHide: the chat events and the feature and
		/// alliance listeners added in Initialize or OnFeatureUnlocked.
		/// </summary>
		private void OnDestroy()
		{
			StopListenAllianceChatMessages(_chatFacade);
			MessageRouter.RemoveListener<FeatureUnlockedMessage>(OnFeatureUnlocked);
			MessageRouter.RemoveListener<AllianceUpdatedMessage>(OnAllianceUpdated);
		}

		/// <summary>
		/// The requested value is AND-ed with every gate. For example, passing true while the
		/// player is in no alliance, or while an alliance state is active, still yields false.
		/// </summary>
		private void SetShowAllianceChatBalloon(bool value)
		{
			ShowAllianceChatBalloon.Value = value
			                                && !_waitingAllianceContextualBeforeShowChatIcon
			                                && _allianceFacade != null
			                                && _allianceFacade.IsPlayerInAlliance()
			                                && IsNotInAllianceUIState();
		}

		private void OnAllianceUpdated(AllianceUpdatedMessage msg)
		{
			ListenAllianceChatMessages(_chatFacade, _allianceFacade);
			UpdateChatIconAndBalloonVisibility();
			SetupHUDChat();
		}

		/// <summary>
		/// Passing the current balloon value back through the gate can only keep it or turn it off,
		/// never turn it on. This hides the balloon when its conditions no longer hold.
		/// </summary>
		private void UpdateChatIconAndBalloonVisibility()
		{
			if (_inventoryFacade != null)
			{
				ShowAllianceChatIcon.Value = _inventoryFacade.IsPlayerFeatureAvailable(PlayerFeatureType.Alliance) && !_waitingAllianceContextualBeforeShowChatIcon;
			}

			SetShowAllianceChatBalloon(ShowAllianceChatBalloon.Value);
		}

		/// <summary>
		/// Starts the chat connection and subscribes to the channel built from the player's
		/// alliance id. It returns early when the player is not in an alliance.
		/// </summary>
		private void SetupHUDChat()
		{
			if (_allianceFacade == null || !_allianceFacade.IsPlayerInAlliance())
			{
				return;
			}

			// The static start happens before the instance null check, so it runs even when no
			// ChatFacade was resolved.
			ChatFacade.StartPusher();

			if (_chatFacade == null)
			{
				return;
			}

			var channelName = _chatFacade.GetChannelName(EChatChannelType.Alliance, _allianceFacade.PlayerItemAlliance.AllianceId);
			_chatChannelId = channelName;
			
			_chatFacade.SubscribeToChannel(_chatChannelId);
		}

		private void Initialize()
		{
			if (!_initialized)
			{
				_initialized = true;
				_localizationService = Frictionless.ServiceFactory.Instance.Resolve<LocalizationService>();

				_taskSystem = Frictionless.ServiceFactory.Instance.Resolve<CharacterTaskSystem>();
				_dailyGoalsAndQuestsFacade = Frictionless.ServiceFactory.Instance.Resolve<DailyGoalsAndQuestsFacade>();
				_chatFacade = Frictionless.ServiceFactory.Instance.Resolve<ChatFacade>();
				_inventoryFacade = Frictionless.ServiceFactory.Instance.Resolve<InventoryFacade>();
				_allianceFacade = Frictionless.ServiceFactory.Instance.Resolve<AllianceFacade>();
				
				// The feature state at first show decides which listener is attached:
				// FeatureUnlocked while the feature is locked, AllianceUpdated once it is
				// available. Neither is removed in OnHide.
				if (!_inventoryFacade.IsPlayerFeatureAvailable(PlayerFeatureType.Alliance))
				{
					_waitingAllianceContextualBeforeShowChatIcon = !TutorialFacade.DisableTutorial;
					MessageRouter.AddListener<FeatureUnlockedMessage>(OnFeatureUnlocked);
				}
				else
				{
					MessageRouter.AddListener<AllianceUpdatedMessage>(OnAllianceUpdated);
				}

				// This does nothing when the player is not in an alliance yet; OnAllianceUpdated
				// tries again later.
				ListenAllianceChatMessages(_chatFacade, _allianceFacade);
			}
		}

		private void ListenAllianceChatMessages(ChatFacade chatFacade, AllianceFacade allianceFacade)
		{
			if (_listeningChatMessages ||
			    chatFacade == null ||
				allianceFacade == null ||
				!allianceFacade.IsPlayerInAlliance())
			{
				return;
			}
			_listeningChatMessages = true;
			chatFacade.ChatMessageReceived += OnAllianceChatMessageReceived;
			chatFacade.ChatMessagesRefreshed += OnAllianceChatMessagesRefreshed;
		}

		/// <summary>
		/// Resets the flag so that a later ListenAllianceChatMessages can attach the handlers
		/// again.
		/// </summary>
		private void StopListenAllianceChatMessages(ChatFacade chatFacade)
		{
			if (chatFacade == null)
			{
				return;
			}
			chatFacade.ChatMessageReceived -= OnAllianceChatMessageReceived;
			chatFacade.ChatMessagesRefreshed -= OnAllianceChatMessagesRefreshed;
			_listeningChatMessages = false;
		}

		/// <summary>
		/// A claimable character task takes priority. The task badge then shows 1 and the home
		/// badge shows 0, even if the city-builder node holds 4. Otherwise the task badge shows 0
		/// and the home badge shows the city-builder count.
		/// </summary>
		private void UpdateHomeButtonNotification()
		{
			int count = 0;
			if (HasClaimableCharacterTask())
			{
				count = 1;
				ClaimableTaskNotification.Value = InGameNotificationUtils.FormatSingle(count);
				HomeButtonNotificationText.Value = InGameNotificationUtils.FormatSingle(0);
				return;
			}

			ClaimableTaskNotification.Value = InGameNotificationUtils.FormatSingle(count);
			HomeButtonNotificationText.Value = InGameNotificationUtils.FormatSingle(
				NotificationBadgeManager.Instance.GetNotificationValue<CityBuilderNotificationBadgeNode>());
		}

		/// <summary>
		/// Outside HOME the button leads back home, so its badge shows the home-screen count
		/// instead.
		/// </summary>
		private void UpdateCityBuilderButtonNotification()
		{
			HomeButtonNotificationText.Value = InGameNotificationUtils.FormatSingle(
				NotificationBadgeManager.Instance.GetNotificationValue<HomeScreenNotificationBadgeNode>());
		}

		private void UpdateHomeCityToggleButton()
		{
			string buttonLocKey;
			
			if (UIManager.Instance.CurrentStates.Contains("HOME"))
			{
				buttonLocKey = _worldButtonLocKey;
				UpdateHomeButtonNotification();
			}
			else
			{
				buttonLocKey = _homeButtonLocKey;
				UpdateCityBuilderButtonNotification();
			}

			HomeWorldTextBinding.Value = _localizationService.Localize(buttonLocKey);
		}

		private void UpdateDailyGoalsAndQuestsNotification()
		{
			QuestsNotificationBinding.Value = NotificationBadgeManager.Instance.GetNotificationValue<DailyGoalsAndQuestsNotificationBadgeNode>().FormatClaimable();
		}

		/// <summary>
		/// Scans every slot, skips empty ones, and returns true at the first task in the Claimable
		/// state.
		/// </summary>
		private bool HasClaimableCharacterTask()
		{
			var taskSlots = _taskSystem.TaskSlots;
			for (int i = 0; i < taskSlots.Count; i++)
			{
				if (taskSlots[i].Task != null &&
					taskSlots[i].Task.CurrentState == CharacterTask.EState.Claimable)
				{
					return true;
				}
			}
			return false;
		}

		public void OnChatClick()
		{
			var uiState = _allianceFacade.GetAllianceUIState();
			UIManager.Instance.ChangeState(uiState);
		}
		
		/// <summary>
		/// Does nothing until the regions have loaded. Disabling the button blocks repeat taps
		/// during the transition; the next OnShow re-enables it from CityBuilderReady.
		/// </summary>
		public void SwitchHomeCity()
		{
			if (CityBuilderReady.Value)
			{
				DisableHomeCityButton.Value = true;
				UIManager.Instance.ChangeState("HOME_CITY_TRANSITION");
			}
		}

		private void OnTutorialFinishedMessageReceived(TutorialFinishedMessage obj)
		{
			UpdateHomeCityToggleButton();
			UpdateDailyGoalsAndQuestsNotification();
		}

		private void OnGoalsOrQuestsUpdated(object obj)
		{
			UpdateHomeCityToggleButton();
			UpdateDailyGoalsAndQuestsLists();
			UpdateDailyGoalsAndQuestsNotification();
			UpdateQuestHud();
		}

		/// <summary>
		/// Only the Collect status changes the home badge, so other statuses are ignored.
		/// </summary>
		private void OnCityEventStatusMessageReceived(CityEventStatusMessage obj)
		{
			if (obj.Status == ECityEventStatus.Collect)
			{
				UpdateHomeButtonNotification();
			}
		}

		/// <summary>
		/// Opens the first list in priority order: claimable event quests, then daily goals, then
		/// achievements, then the same three for anything not yet claimed, and event quests as the
		/// fallback. For example, a claimable daily goal wins over an event quest that is only in
		/// progress.
		/// </summary>
		public void OnTaskButtonPressed()
		{
			string nextUIState;
			
			if (_dailyGoalsAndQuestsFacade.EventQuestItemsCached.Any(IsQuestClaimable))
			{
				nextUIState = "EVENT_QUESTS";
			}
			else if (_dailyGoalsAndQuestsFacade.AllDailyGoalsCached.Any(IsQuestClaimable))
			{
				nextUIState = "DAILY_GOALS";
			}
			else if (_dailyGoalsAndQuestsFacade.QuestsCached.Any(IsQuestClaimable))
			{
				nextUIState = "ACHIEVEMENTS";
			}
			else if (_dailyGoalsAndQuestsFacade.EventQuestItemsCached.Any(IsQuestNotClaimed))
			{
				nextUIState = "EVENT_QUESTS";
			}
			else if (_dailyGoalsAndQuestsFacade.AllDailyGoalsCached.Any(IsQuestNotClaimed))
			{
				nextUIState = "DAILY_GOALS";
			}
			else if (_dailyGoalsAndQuestsFacade.QuestsCached.Any(IsQuestNotClaimed))
			{
				nextUIState = "ACHIEVEMENTS";
			}
			else
			{
				nextUIState = "EVENT_QUESTS";
			}
			
			UIManager.Instance.ChangeState(nextUIState);
		}

		private static bool IsQuestNotClaimed(DailyGoalOrQuestInfo quest)
		{
			return quest.State != EGoalQuestState.Claimed;
		}

		private static bool IsQuestClaimable(DailyGoalOrQuestInfo quest)
		{
			return quest.State == EGoalQuestState.Claimable;
		}

		public void OnBackButtonPressed()
		{
			UIManager.Instance.ChangeState("QUIT_GAME");
		}

		public void OnCollectionButtonPressed()
		{
			UIManager.Instance.ChangeState("COLLECTION");
		}

		private void OnInventoryUpdate(InventoryItemsMessage obj)
		{
			UpdateHomeButtonNotification();
		}

		private void OnAllianceChatMessageReceived(string channelName, ChatMessage msg)
		{
			if (string.Equals(channelName, _chatChannelId))
			{
				ChatMessageData chatMessageData = GetChatMessageData(msg);
				if (!chatMessageData.MessageBody.IsValid)
				{
					return;
				}

				// Runs before the shift, so that after a channel change the line moved up is blank
				// rather than a message from the old channel.
				ClearOldChatMessages();
				SetShowAllianceChatBalloon(true);

				ChatOwner1.Value = ChatOwner2.Value;
				ChatMessage1.Value = ChatMessage2.Value;
				IsSystemMessage1.Value = IsSystemMessage2.Value;
				
				ChatOwner2.Value = chatMessageData.PlayerNameFormatted;
				ChatMessage2.Value = chatMessageData.MessageBody.Message;
				IsSystemMessage2.Value = chatMessageData.ChatMessageType == ChatMessageType.SystemMessage;
			}
		}
		
		private void ClearOldChatMessages()
		{
			if (_lastMsgSentChannelId != _chatChannelId)
			{
				ChatOwner1.Value = string.Empty;
				ChatMessage1.Value = string.Empty;
				IsSystemMessage1.Value = false;
				
				ChatOwner2.Value = string.Empty;
				ChatMessage2.Value = string.Empty;
				IsSystemMessage2.Value = false;

				_lastMsgSentChannelId = _chatChannelId;
			}
		}
		
		/// <summary>
		/// An empty state list counts as not being in an alliance state.
		/// </summary>
		private static bool IsNotInAllianceUIState()
		{
			bool isNot = UIManager.Instance.CurrentStates.Count == 0 

			             || UIManager.Instance.CurrentStates.TrueForAll(IsNotAllianceUIState);
			
			return isNot;
		}
		
		private static bool IsNotAllianceUIState(string uiState)
		{
			return string.IsNullOrEmpty(uiState) || !uiState.Contains(_allianceState);
		}

		private void OnAllianceChatMessagesRefreshed(string channelName, ChatMessage[] messages)
		{
			if (string.Equals(channelName, _chatChannelId))
			{
				ClearOldChatMessages();
				
				var lastIndex = messages.Length - 1;
				var index = lastIndex;
				var lastNewMessage = GetChatMessageByIndex(index, lastIndex, messages);
				
				--index;
				var lastOldMessage = GetChatMessageByIndex(index, lastIndex, messages);

				var lastNewMessageSet = SetChatMessage(lastNewMessage, ChatOwner2, ChatMessage2, IsSystemMessage2);
				var lastOldMessageSet = SetChatMessage(lastOldMessage, ChatOwner1, ChatMessage1, IsSystemMessage1);

				SetShowAllianceChatBalloon(lastNewMessageSet || lastOldMessageSet);

				if (_chatFacade != null)
				{
					// Detached after the first matching refresh, so later updates reach the
					// preview only through ChatMessageReceived. The listening flag stays true, so
					// ListenAllianceChatMessages does not attach this handler again.
					_chatFacade.ChatMessagesRefreshed -= OnAllianceChatMessagesRefreshed;
				}
			}
		}

		/// <summary>
		/// Returns true only when a valid message was written. A null message blanks the three
		/// bindings and returns false; an invalid body leaves the bindings unchanged and returns
		/// false.
		/// </summary>
		private bool SetChatMessage(  ChatMessage? message,
			                          PropertyBinding<string> chatOwnerPropertyBinding,
		                              PropertyBinding<string> chatMessagePropertyBinding,
		                              PropertyBinding<bool> isSystemMessagePropertyBinding
		                          )
		{
			if (message != null)
			{
				ChatMessage chatMessage = (ChatMessage)message;
				ChatMessageData chatMessageData = GetChatMessageData(chatMessage);
				if (!chatMessageData.MessageBody.IsValid)
				{
					return false;
				}
				
				chatOwnerPropertyBinding.Value = chatMessageData.PlayerNameFormatted;
				chatMessagePropertyBinding.Value = chatMessageData.MessageBody.Message;
				isSystemMessagePropertyBinding.Value = chatMessageData.ChatMessageType == ChatMessageType.SystemMessage;
				return true;
			}
			else
			{
				chatOwnerPropertyBinding.Value = string.Empty;
				chatMessagePropertyBinding.Value = string.Empty;
				isSystemMessagePropertyBinding.Value = false;
			}
			
			return false;
		}

		/// <summary>
		/// Returns null for any index outside 0..lastIndex, for example -1 when fewer than two
		/// messages exist.
		/// </summary>
		private static ChatMessage? GetChatMessageByIndex(int index, int lastIndex, ChatMessage[] messages)
		{
			if (index >= 0 && index <= lastIndex)
			{
				return messages[index];
			}
			return null;
		}

		private ChatMessageData GetChatMessageData(ChatMessage msg)
		{
			return  msg.ToChatMessageData(_localizationService, true );
		}

		private void UpdateQuestHud()
        {
            // The HUD is shown only for a quest that exists and is not the one last claimed from
            // it. The description is used as a format string, with TotalProgress filling its {0}
            // placeholder.
            DailyGoalOrQuestInfo mainHudQuest = _dailyGoalsAndQuestsFacade.GetMainHudQuest();

            if (mainHudQuest != null && _lastClaimedQuestHudId != mainHudQuest.UniqueId)
            {
                QuestHudTitle.Value = string.Format(mainHudQuest.Description, mainHudQuest.TotalProgress);
                QuestHudIsFinished.Value = false;
                QuestHudIsHidden.Value = false;
                QuestHudIsClaimable.Value = mainHudQuest.State == EGoalQuestState.Claimable;
                UseEventQuestIcon.Value = mainHudQuest.GoalQuestType == EGoalQuestType.EventQuestItem;
            }
            else
            {
                QuestHudTitle.Value = string.Empty;
                QuestHudIsFinished.Value = true;
                QuestHudIsHidden.Value = true;
                QuestHudIsClaimable.Value = false;
                UseEventQuestIcon.Value = false;
            }

            // Cleared on every rebuild, whichever branch ran.
            QuestHudIsWaitingRequest.Value = false;
        }

        public void OnQuestHudClicked()
        {
            if (_isHandlingHudQuestClaim)
            {
                return;
            }

            DailyGoalOrQuestInfo mainHudQuest = _dailyGoalsAndQuestsFacade.GetMainHudQuest();
            if (mainHudQuest != null)
            {
                // A claimable quest is claimed from here; any other quest opens its button link
                // instead.
                if (mainHudQuest.State == EGoalQuestState.Claimable)
                {
                    _isHandlingHudQuestClaim = true;
                    _lastClaimedQuestHudId = mainHudQuest.UniqueId;
                    _questRewardDropContext = new RewardDropContext(null, mainHudQuest.TitleText, mainHudQuest.Rewards, OnCloseClaimGoalPopupAction);
                    _dailyGoalsAndQuestsFacade.ClaimMainHudQuest(mainHudQuest, ClaimMainHudQuestCallback);
                    QuestHudIsWaitingRequest.Value = true;
                }
                else
                {
                    DeepLinkManager.Instance.OpenInternalLink(mainHudQuest.ButtonLink);
                }
            }
        }

        /// <summary>
        /// Runs when the rewards popup closes. It releases the claim guard, closes the popup layer,
        /// and refreshes. Because _lastClaimedQuestHudId is still set, the HUD stays hidden while
        /// the facade keeps returning the claimed quest.
        /// </summary>
        private void OnCloseClaimGoalPopupAction()
        {
            _isHandlingHudQuestClaim = false;
            QuestHudIsClaimable.Value = false;
            QuestHudIsWaitingRequest.Value = false;
            UIManager.Instance.DisableLayer(1);
            UpdateDailyGoalsAndQuestsLists();
            UpdateQuestHud();
        }

        /// <summary>
        /// Hides the HUD and opens the rewards popup with the context built at click time; that
        /// context carries OnCloseClaimGoalPopupAction as its close action.
        /// </summary>
        private void ClaimMainHudQuestCallback(DailyGoalOrQuestInfo quest)
        {
            QuestHudIsHidden.Value = true;
            UIManager.Instance.ChangeState("OLD_STORE_REWARDS_POPUP", _questRewardDropContext);
        }
        
        /// <summary>
        /// Checks once per frame until every region has loaded, then enables the toggle button.
        /// </summary>
        private IEnumerator WaitAllRegionsToLoad()
        {
            while (!CityManager.AllRegionsLoaded)
            {
                yield return null;
            }

            CityBuilderReady.Value = true;
            DisableHomeCityButton.Value = false;
        }

		private void UpdateDailyGoalsAndQuestsLists()
        {
            UpdateDailyQuests();
            UpdateQuests();
            // The event-quest request is the only one of the three given a callback, so the
            // expiration timer restarts once that list arrives.
            UpdateEventQuests(UpdateEventQuestTimer);
        }

        private static void UpdateEventQuests(Action<List<DailyGoalOrQuestInfo>> onTimeCompleted)
        {
            var facade = Frictionless.ServiceFactory.Instance.Resolve<DailyGoalsAndQuestsFacade>();
            facade.GetEventQuestsRequest(30, onTimeCompleted);
        }

        /// <summary>
        /// Clears the text first. If less than one second remains, it returns and leaves the timer
        /// empty. Otherwise it creates the clock helper on first use and reuses it afterwards.
        /// </summary>
        private void UpdateEventQuestTimer(List<DailyGoalOrQuestInfo> obj)
        {
            EventQuestExpirationTimer.Value = string.Empty;
 
            var facade = Frictionless.ServiceFactory.Instance.Resolve<DailyGoalsAndQuestsFacade>();
            var timeRemaining = facade.GetEventQuestNextExpirationTime();
            if (timeRemaining < 1f)
            {
                return;
            }
            
            if (_expirationTimeClockHelper == null)
            {
                _expirationTimeClockHelper = new AutomaticClockHelper(EventQuestExpirationTimer, OnExpirationTimerEnded, null);
            }
            
            _expirationTimeClockHelper.SetRemainingTime(timeRemaining);
            _expirationTimeClockHelper.Start();
        }

        /// <summary>
        /// On expiry, requests the event quests again with UpdateEventQuestTimer as the callback,
        /// so the timer carries on across successive expirations.
        /// </summary>
        private void OnExpirationTimerEnded()
        {
            EventQuestExpirationTimer.Value = string.Empty;
            var facade = Frictionless.ServiceFactory.Instance.Resolve<DailyGoalsAndQuestsFacade>();
            facade.GetEventQuestsRequest(10, UpdateEventQuestTimer);
        }

        /// <summary>
        /// Passes no callback, so nothing here waits on the result.
        /// </summary>
        private static void UpdateQuests()
        {
            var facade = Frictionless.ServiceFactory.Instance.Resolve<DailyGoalsAndQuestsFacade>();
            facade.GetQuestsRequest(30, null);
        }

        private static void UpdateDailyQuests()
        {
            var facade = Frictionless.ServiceFactory.Instance.Resolve<DailyGoalsAndQuestsFacade>();
            facade.GetDailyQuestsRequest(30, null);
        }
	}
}
