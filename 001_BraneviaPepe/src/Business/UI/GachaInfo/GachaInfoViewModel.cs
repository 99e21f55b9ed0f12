/*
 * Fills the gacha info screen with the rewards of the current gacha and of the next rotation.
 * OnShow runs the one-time Initialize, subscribes to gacha changes, sets the title and label
 * strings, then builds both drop lists; OnHide unsubscribes. Each list joins guaranteed and
 * possible drops and sorts them with GachaInfoComparer. It then merges drops of the same item into
 * one entry spanning their widest min–max range. Update refreshes the countdown to the next
 * rotation, but only after the first show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Common.Util;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.GachaInfo
{
  public class GachaInfoViewModel : ViewModel
  {
    private const string _onTheWeelMessageKey = "gacha_info_on_the_wheel";
    private const string _nextRewardMessageKey = "gacha_info_next_rewards";
    private const string _availableInMessageKey = "gacha_info_available_in";
    public PropertyBinding<List<GachaInfoItem>> CurrentDrops;
    public PropertyBinding<List<GachaInfoItem>> NextDrops;
    public PropertyBinding<bool> HasNextDrops;
    public PropertyBinding<string> TitleMessageKey;
    public PropertyBinding<string> OnTheWheelString;
    public PropertyBinding<string> NextRewardString;
    public PropertyBinding<string> AvailableInString;
    private GachaFacade _gachaFacade;
    private GachaInfoComparer _gachaInfoComparer;
    private string _availableInMessage;
    private GameItemFacade _gameItemFacade;
    private LocalizationService _localeService;
    /// <summary>
    /// Guards Initialize so the services resolve only on the first OnShow. Until then Update does
    /// nothing.
    /// </summary>
    private bool _initialized = false;

    public GachaInfoViewModel()
    {
            
    }

    public override void OnShow()
    {
      // Must come first, because every facade used below is resolved here.
      Initialize();
      base.OnShow();
      _gachaFacade.OnGachaChanged += HandleCurrentGachaChanged;
      HasNextDrops.Value = _gachaFacade.CurrentGachaHasRotation;
      GIBaseItem region = _gameItemFacade.GetGameItemById(_gachaFacade.CurrentGacha.RegionId, GameItemType.Region);
      string title = region.Name;
      // The title is built from the current gacha's region name and shown in upper case.
      TitleMessageKey.Value = _localeService.GetLocalizedGachaInfoTitle(title).ToUpper();
      OnTheWheelString.Value = _localeService.Localize(_onTheWeelMessageKey);
      NextRewardString.Value = _localeService.Localize(_nextRewardMessageKey);
      SetupInfoItems();
    }

    private void Initialize()
    {
      if (!_initialized)
      {
        _initialized = true;
        _localeService = Frictionless.ServiceFactory.Instance.Resolve<LocalizationService>();  
        _gachaFacade = Frictionless.ServiceFactory.Instance.Resolve<GachaFacade>();
        _gachaInfoComparer = new GachaInfoComparer();
        // The localized prefix is cached once, on the first show, and reused by every Update.
        _availableInMessage = _localeService.Localize(_availableInMessageKey);
        _gameItemFacade = Frictionless.ServiceFactory.Instance.Resolve<GameItemFacade>();
      }
    }

    public override void OnHide()
    {
      base.OnHide();
      _gachaFacade.OnGachaChanged -= HandleCurrentGachaChanged;
    }

    public void Update()
    {
      if (_initialized)
      {
        // The cast truncates: 59.9 seconds becomes 59. Any value at or below zero yields empty
        // text.
        int remainingTimeInSeconds = (int) _gachaFacade.TimeLeftToNextRotation.TotalSeconds;
        string timeLeftToNextRotationText = remainingTimeInSeconds > 0 ? (_availableInMessage + " " + TimeFormat.FormatTime(remainingTimeInSeconds, _localeService)) : string.Empty;
        // A gacha without rotation shows no countdown, whatever time is left.
        AvailableInString.Value = _gachaFacade.CurrentGachaHasRotation ? timeLeftToNextRotationText : string.Empty;
      }
    }

    private void SetupInfoItems()
    {
      GIReward reward = _gachaFacade.CurrentGacha.RewardReference;
      // ToList makes a new list, so AddRange and Sort do not alter the reward's own guaranteed
      // collection.
      List<RewardDrop> allDrops = reward.GuaranteedItems.ToList();
      allDrops.AddRange(reward.PossibleItems);
      allDrops.Sort(_gachaInfoComparer);
      CurrentDrops.Value = GetListForDrops(allDrops);

      GIGacha nextGacha = _gachaFacade.GetNextGacha();
      // With no next gacha, NextDrops is cleared and an error is logged. CurrentDrops, set just
      // above, stays in place.
      if (nextGacha == null)
      {
        NextDrops.Value = null;
        Debug.LogError("could not find the next gacha rotation item");
        return;
      }
      GIReward nextReward = nextGacha.RewardReference;
      List<RewardDrop> nextDrops = nextReward.GuaranteedItems.ToList();
      nextDrops.AddRange(nextReward.PossibleItems);
      nextDrops.Sort(_gachaInfoComparer);
      NextDrops.Value = GetListForDrops(nextDrops);
    }
    
    private List<GachaInfoItem> GetListForDrops(List<RewardDrop> drops)
    {
      var infoItems = new List<GachaInfoItem>();
      for (var i = 0; i < drops.Count; i++)
      {
        RewardDrop drop = drops[i];
        // Matches on the grouping id from GetDropGameItemId, so drops of the same character or
        // item land in one entry.
        var gachaInfoItem = infoItems.Find((gachaInfoItem1 => gachaInfoItem1.ItemId.Equals(GetDropGameItemId(drop.GetGameItem()))));
        if (gachaInfoItem == null) {
          // The name, special flag and character flag come from the first drop of an item in
          // sorted order. Later duplicates only widen the range.
          gachaInfoItem = new GachaInfoItem { ItemId = GetDropGameItemId(drop.GetGameItem()), Name = _localeService.Localize(drop.GetGameItem().Name + "_name"), EvoLevel = 0, IsCharacter = drop.GetGameItem() is GICharacterPiece, IsSpecialDrop = drop.IsSpecial, Max = drop.Max, Min = drop.Min};
          infoItems.Add(gachaInfoItem);
        }
        else
        {
          // Example: drops of one item with ranges 1–3 and 2–5 merge into a single entry with Min
          // 1 and Max 5.
          gachaInfoItem.Min = Mathf.Min(drop.Min, gachaInfoItem.Min);
          gachaInfoItem.Max = Mathf.Max(drop.Max, gachaInfoItem.Max);
        }
      }

      return infoItems;
    }

    private string GetDropGameItemId(GIBaseItem gameItem)
    {
      // Character pieces group by their character id; all other items group by their own id.
      return gameItem is GICharacterPiece ? (gameItem as GICharacterPiece).CharacterId : gameItem.Id;
    }

    /// <summary>
    /// Any gacha change rebuilds both lists. The title and HasNextDrops keep the values set in
    /// OnShow.
    /// </summary>
    private void HandleCurrentGachaChanged(string obj)
    {
      SetupInfoItems();
    }

  }
}
