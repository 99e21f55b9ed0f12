/*
 * Drives bindings for the player's name, level, experience, max-level flag and profile-badge text.
 * Start initializes every ViewModel in the hierarchy, subscribes seven MessageRouter handlers and
 * takes a first snapshot; OnDestroy removes the same seven. Values come from TopBarPreviewFacade,
 * which UpdateFromInventory refreshes before reading its properties; that refresh runs again on
 * OnShow and after a level-up. Update polls the UI state each frame to drive NoLoadingScreen, and
 * the button handlers route either to UIManager states or to a PepeStateManager game-state change.
 */
using System.Collections;
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Lean.Gui;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.NewPrank;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.UI;
using Branevia.Pepe.Business.Management;
using Branevia.Pepe.Business.Manager;
using Branevia.Pepe.Business.Manager.NotificationBadge;
using Branevia.Pepe.Business.Manager.NotificationBadge.PlayerProfile;
using Branevia.Pepe.Business.UI.UIMessages;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Common.Util.UI;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.Account;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.TopBar;
using Frictionless;
using UnityEngine;
using Branevia.UI.Base;
using Branevia.Pepe.Common.Util.Collections;
using MessageRouter = Branevia.Messaging.MessageRouter;

namespace Branevia.Pepe.Business.UI
{
public class UIViewModel : ViewModel
{

	/// <summary>
	/// Resolved in Start, which is also where the listeners that read it are added, so no handler
	/// runs against a null facade.
	/// </summary>
	private TopBarPreviewFacade _topBarPreviewFacade;

	public PropertyBinding<bool> WarningMessage;
	public PropertyBinding<int> PlayerLevel;
	public PropertyBinding<string> PlayerName;
	/// <summary>
	/// Read from the facade; OnProgressionBarEnd treats a value of 1 or more as a full bar.
	/// </summary>
	public PropertyBinding<float> LevelExperience;
	public PropertyBinding<bool> LevelUp;
	public PropertyBinding<bool> IsMaxLevel;
	/// <summary>
	/// True while the current UI state is not LOADING_01; UpdateVisibility maintains it every
	/// frame.
	/// </summary>
	public PropertyBinding<bool> NoLoadingScreen;
	/// <summary>
	/// Holds the text that InGameNotificationUtils.Format makes from the player-profile badge
	/// count.
	/// </summary>
	public PropertyBinding<IEnumerable<string>> PlayerNameNotification;

	/// <summary>
	/// Sets LevelUp from experience alone: 0.99 gives false, while 1.0 or 1.2 gives true. No other
	/// method in this class writes LevelUp.
	/// </summary>
	public void OnProgressionBarEnd() {
		LevelUp.Value = LevelExperience.Value >= 1f;
	}

	protected void Start() {

		_topBarPreviewFacade = ServiceFactory.Instance.Resolve<TopBarPreviewFacade>();

		// Passing true includes inactive children, and GetComponentsInChildren also returns this
		// component itself, so its own OnUiInitialized runs too.
		ViewModel[] vms = GetComponentsInChildren<ViewModel>(true);
		for (int i = 0; i < vms.Length; i++) {
			vms[i].OnUiInitialized();
		}

		// Listeners are added after the children are initialized and before the first snapshot;
		// each one added here is removed in OnDestroy, so a new subscription needs a matching
		// removal there.
		MessageRouter.AddListener<PreviewChangedMessage>(TopBarPreviewFacadeOnOnPreviewChanged);
		MessageRouter.AddListener<OnRequestCharacterLevelUpPopup>(SetCharacterLevelUp);
		MessageRouter.AddListener<LevelUpMessage>(CheckLevelUp);
		MessageRouter.AddListener<PlayerNameMessage>(UpdatePlayerName);
		MessageRouter.AddListener<UpdateLevelExperienceMessage>(UpdateLevelExperience);

		MessageRouter.AddListener<InventoryItemsMessage>(OnInventoryUpdate);
		MessageRouter.AddListener<UpdateProfileNotificationMessage>(OnUpdateProfileNotification);

		UpdateFromInventory();

		AnalyticsManager.Instance.TrackAppOpen();

	}


	/// <summary>
	/// Unity calls this with false when the app resumes, so each resume is tracked separately from
	/// the launch tracked in Start.
	/// </summary>
	public void OnApplicationPause(bool isPaused) {
		if(!isPaused) {
			AnalyticsManager.Instance.TrackSysAppOpen();
		}
	}

	/// <summary>
	/// Refreshes level and experience from the facade without calling its UpdateFromInventory,
	/// unlike the full refresh below, and leaves IsMaxLevel as it is.
	/// </summary>
	private void UpdateLevelExperience(UpdateLevelExperienceMessage msg) {
		PlayerLevel.Value = _topBarPreviewFacade.PlayerLevel;
		LevelExperience.Value = _topBarPreviewFacade.LevelExperience;
	}

	/// <summary>
	/// Refreshes the facade first so that the level, experience and max level read next are
	/// current; for example, level 50 with MaxLevel 50 sets IsMaxLevel to true, while level 49 sets
	/// it to false. The profile badge is updated last.
	/// </summary>
	private void UpdateFromInventory() {

		_topBarPreviewFacade.UpdateFromInventory();

		PlayerName.Value = AccountSystem.Instance.Name;
		PlayerLevel.Value = _topBarPreviewFacade.PlayerLevel;
		LevelExperience.Value = _topBarPreviewFacade.LevelExperience;
		IsMaxLevel.Value = PlayerLevel.Value >= _topBarPreviewFacade.MaxLevel;

		UpdateProfileNotification();
	}

	private void UpdatePlayerName(PlayerNameMessage msg) {
		PlayerName.Value = AccountSystem.Instance.Name;
	}

	protected void OnDestroy() {
		MessageRouter.RemoveListener<OnRequestCharacterLevelUpPopup>(SetCharacterLevelUp);
		MessageRouter.RemoveListener<LevelUpMessage>(CheckLevelUp);
		MessageRouter.RemoveListener<PlayerNameMessage>(UpdatePlayerName);
		MessageRouter.RemoveListener<UpdateLevelExperienceMessage>(UpdateLevelExperience);
		MessageRouter.RemoveListener<PreviewChangedMessage>(TopBarPreviewFacadeOnOnPreviewChanged);
		MessageRouter.RemoveListener<InventoryItemsMessage>(OnInventoryUpdate);
		MessageRouter.RemoveListener<UpdateProfileNotificationMessage>(OnUpdateProfileNotification);
	}

    /// <summary>
    /// Each show takes the full snapshot again, so values that changed while the view was hidden
    /// appear at once.
    /// </summary>
    public override void OnShow() {
        base.OnShow();
        UpdateFromInventory();
    }


	/// <summary>
	/// A null list is ignored; otherwise each entry is passed to UpdatePreview in order.
	/// </summary>
	private void TopBarPreviewFacadeOnOnPreviewChanged(PreviewChangedMessage previewChangedMessage) {
		if(previewChangedMessage.ItemsList != null) {
			for(int i = 0;  i < previewChangedMessage.ItemsList.Count; i++) {
				UpdatePreview(previewChangedMessage.ItemsList[i]);
			}
		}
	}

	/// <summary>
	/// Only XP previews change a binding, and only LevelExperience; PlayerLevel and the other
	/// reward types wait for the level-up or inventory refresh.
	/// </summary>
	private void UpdatePreview(UIRewardType previewType) {

		if(previewType == UIRewardType.XP) {
			LevelExperience.Value = _topBarPreviewFacade.LevelExperience;
		}

	}

	/// <summary>
	/// Resets the facade's previews first and then takes the same full snapshot that Start and
	/// OnShow take.
	/// </summary>
	private void CheckLevelUp(LevelUpMessage obj) {
		_topBarPreviewFacade.ResetPreviews();
		UpdateFromInventory();
	}

	public void GotoCityBuilder() {
		// Requests a game state change through PepeStateManager rather than a UI state change.
		ServiceFactory.Instance.Resolve<PepeStateManager>().RequestStateChange(GameState.CityBuilder);
	}

	public void SetCharacterLevelUp(OnRequestCharacterLevelUpPopup obj) {
		// The message's ItemId is ignored; only the state change happens.
		UIManager.Instance.ChangeState(UIStateConstants.CHARACTER_LEVEL_UP);

	}

	public void OnGameSettingsPressed()
	{
		UIManager.Instance.ChangeState(UIStateConstants.GAME_SETTINGS);

	}

	public void OnPlayerNamePressed() {
		UIManager.Instance.ChangeState(UIStateConstants.PLAYER_PROFILE, AccountSystem.Instance.Owner);
	}

	void Update()
	{
		UpdateVisibility();
	}

	private void UpdateVisibility()
	{
		// IsAtUIState is queried every frame, but the binding is written only when the result
		// differs, so it is set once per transition instead of every frame.
		var state = !UIManagerUtils.IsAtUIState(UIStateConstants.LOADING_01);
		if(NoLoadingScreen.Value != state)
		{
			NoLoadingScreen.Value = state;
		}
	}

	/// <summary>
	/// Null or empty item lists return early; the loop stops at the first PlayerTitle item, so a
	/// message holding several titles starts only one delayed update.
	/// </summary>
	private void OnInventoryUpdate(InventoryItemsMessage message) {
		var items = message.Items;
		if(items.IsNullOrEmpty()) {
			return;
		}

		for(int i = 0; i < items.Count; ++i) {
			if(items[i].Type == EPlayerItemType.PlayerTitle) {
				// there might be other nodes created to access unlocking, so we update on next frame.
				StartCoroutine(DelayedUpdateNotification());
				break;
			}
		}
	}

	/// <summary>
	/// The yield return null resumes on the next frame, and only then is the badge count read.
	/// </summary>
	private IEnumerator DelayedUpdateNotification() {
		yield return null;
		UpdateProfileNotification();
	}

	private void OnUpdateProfileNotification(UpdateProfileNotificationMessage message) {
		UpdateProfileNotification();
	}

	/// <summary>
	/// Reads the badge count for PlayerProfileNotificationBadgeNode and stores its formatted text;
	/// it is called from UpdateFromInventory, from the delayed coroutine and on
	/// UpdateProfileNotificationMessage.
	/// </summary>
	private void UpdateProfileNotification() {
		var count = NotificationBadgeManager.Instance.GetNotificationValue<PlayerProfileNotificationBadgeNode>();
		PlayerNameNotification.Value = InGameNotificationUtils.Format(count);
	}
}

/// <summary>
/// Empty marker with default internal access; UpdatePlayerName reacts to it by reading
/// AccountSystem.Instance.Name again.
/// </summary>
class PlayerNameMessage { }

/// <summary>
/// Empty public marker; raising it makes UIViewModel recompute the profile badge text.
/// </summary>
public class UpdateProfileNotificationMessage {}

}
