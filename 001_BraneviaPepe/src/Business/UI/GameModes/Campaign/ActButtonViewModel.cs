/*
 * Drives one act button within a campaign chapter. SetData stores the ActInfo. OnShow fills the
 * title, lock message, stage progress and badge, and starts loading the background for enabled
 * acts. It also listens for ActSelectedMessage so only one act in the chapter stays selected. The
 * button for the first act whose last stage has no stars, or the last act when all are done,
 * selects itself through Click. OnHide unloads the background and stops listening.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.Inventory.Campaign;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.BattleModes.Requirements;
using Branevia.Pepe.Business.Manager.NotificationBadge;
using Branevia.Pepe.Business.Manager.NotificationBadge.Campaign;
using JetBrains.Annotations;
using UnityEngine;
using System.Collections.Generic;
using Frictionless;

namespace Branevia.Pepe.Business.UI.GameModes.Campaign
{
  public class ActButtonViewModel : ViewModel
  {
    public PropertyBinding<bool> Selected;
    public PropertyBinding<bool> Enabled;
    public PropertyBinding<string> Title;
    public PropertyBinding<string> Name;
    public PropertyBinding<string> ConcludedStages;
    public PropertyBinding<bool> RecentlyUnlocked;
    public PropertyBinding<string> LockMessage;
    public PropertyBinding<Texture2D> ButtonBackground;
    public PropertyBinding<bool> WheelEnabled;
    public PropertyBinding<IEnumerable<string>> NotificationBadge;

    private ActInfo _act;
    private IAssetHandle _assetHandle;

    /// <summary>
    /// Serialized fields, so values set in the Unity inspector replace these default keys.
    /// </summary>
    [SerializeField]
    [Header("Localization Keys")]
    private string _RequiredLevelKey = "campaign_region_locked_required_level";
    
    [SerializeField]
    private string _chapterAct = "campaign_chapter_act";

    [SerializeField]
    [Header("Localization Keys")]
    private string _chapterBeatAct = "campaign_chapter_beat_act";

    public override void SetData(object data)
    {
      _act = data as ActInfo;
    }

    public override void OnShow()
    {
      base.OnShow();

      // With no act set, nothing is bound and no listener is added.
      if (_act == null)
      {
        return;
      }
      LocalizationService localeService = ServiceFactory.Instance.Resolve<LocalizationService>();
      MessageRouter.AddListener<ActSelectedMessage>(OnActSelectedMessageReceived);
      AssetFacade assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();   
      Name.Value = _act.GameItem.Name;
      Enabled.Value = _act.Status.Enabled; 
      // One-based position within the chapter: the third act gives 3.
      var actIndex = _act.Chapter.Acts.IndexOf(_act) + 1;
      if (_act.Status.Enabled)
      {
        Title.Value = string.Format(localeService.Localize(_chapterAct), actIndex).ToUpper();
        LockMessage.Value = string.Empty;
        assetFacade.GetAssetFromAssetMapByType(_act.GameItem.Name, _act.GameItem.AssetsMap, OnAssetLoaded, EAssetType.CampaignRegionImage);
        WheelEnabled.Value = true;
        UpdateAndSetBadge();
      }
      else
      {
        Title.Value = string.Empty;
        ICampaignEntityRequirement requirement = _act.GameItem.GetFirstUnlockRequirement(_act.Status.LockReasons);
        // A below-level requirement shows the required level. Any other lock, or no requirement
        // found, asks the player to beat the previous act: act 3 shows 2.
        LockMessage.Value = requirement != null && requirement.GetLockType() == ELockReason.BelowLevel ? 
          string.Format(localeService.Localize(_RequiredLevelKey), ((BelowLevelRequirement) requirement).Level) : 
          string.Format(localeService.Localize(_chapterBeatAct), actIndex - 1);
        WheelEnabled.Value = false;
        NotificationBadge.Value = null;
      }
      var actStageCount = _act.Stages.Count;
      var concludedStages = 0;
      // Counts the leading stages with stars and stops at the first stage with zero stars. Stars
      // of 3, 2, 0, 1 give 2, shown as "2/4".
      for (; concludedStages < actStageCount;concludedStages ++){
        if (_act.Stages[concludedStages].MaximumStarCount == 0)
          break;
      }
      ConcludedStages.Value = string.Format("{0}/{1}", concludedStages, actStageCount);
      // Click raises ActSelectedMessage, which every other listening button uses to deselect
      // itself.
      if (_act == FirstIncompleteAct(_act.Chapter.Acts))
      {
        Click();
      }
      else
      {
        Selected.Value = false;
      }
      if (_act.JustUnlocked)
      {
        RecentlyUnlocked.Value = true;
        _act.ResetJustUnlockedFlag();
      }
    }

    private void OnAssetLoaded(IAssetHandle assetHandle)
    {
      _assetHandle = assetHandle;
      ButtonBackground.Value = assetHandle.Asset as Texture2D;
      // The loading wheel, turned on in OnShow for enabled acts, is turned off once the texture
      // arrives.
      WheelEnabled.Value = false;  
    }

    private static ActInfo FirstIncompleteAct(List<ActInfo> acts)
    {
      var actIndex = 0;
      for (; actIndex < acts.Count; actIndex++)
      {
        var act = acts[actIndex];
        // An act is incomplete when its last stage has no stars. Each act needs at least one stage
        // for this index to exist.
        if (act.Stages[act.Stages.Count - 1].MaximumStarCount == 0)
        {
          break;
        }
      }

      // If every act is complete the loop ends at Count, so the last act is returned: with 3 acts
      // done, index 2.
      return acts[actIndex == acts.Count ? actIndex - 1 : actIndex];
    }

    public override void OnHide()
    {
      ButtonBackground.Value = null;
      if (_assetHandle != null)
      {
        _assetHandle.Unload();
      }

      // Clearing the act makes the next OnShow return early unless SetData runs again first.
      _act = null;

      MessageRouter.RemoveListener<ActSelectedMessage>(OnActSelectedMessageReceived);
      base.OnHide();
    }
    
    private void UpdateAndSetBadge()
    {
      int notificationValue = NotificationBadgeManager.Instance.GetNotificationValue<ActNotificationBadgeNode>(_act.ActId);
      NotificationBadge.Value = InGameNotificationUtils.FormatSingle(notificationValue);
    }

    /// <summary>
    /// Selects this button and announces it. This button receives its own message too, which
    /// OnActSelectedMessageReceived handles by only refreshing the badge.
    /// </summary>
    public void Click()
    {
      Selected.Value = true;
      MessageRouter.RaiseMessage(new ActSelectedMessage {SelectedAct = _act});
    }

    private void OnActSelectedMessageReceived(ActSelectedMessage msg)
    {
      if (Selected.Value && msg.SelectedAct.ActId.Equals(_act.ActId))
      {
        // If I am the message sender, I just need to update the badge
        UpdateAndSetBadge();
        return;
      }
      // Every other button selects itself only when the message names its own act, and deselects
      // otherwise.
      Selected.Value = msg.SelectedAct.ActId.Equals(_act.ActId);
    }
  }
}
