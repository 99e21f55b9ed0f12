/*
 * Shows the countdown to the next battle energy refill. SetData takes a BattleEnergyData and finds
 * the player's periodic reward for that energy item. OnShow computes the seconds left, and the
 * count is recomputed on each PeriodicRewardMessage until OnHide removes the listener. Each frame,
 * Update subtracts the elapsed time and LateUpdate writes the formatted text.
 */
using Branevia.Messaging;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.Pepe.Core.PepePlatform.TopBar.BattleEnergies;
using JetBrains.Annotations;
using Frictionless;

namespace Branevia.Pepe.Business.UI.GameModes
{
  public class BattleEnergyViewModel : ViewModel
  {
    public PropertyBinding<string> RemainingTime;
    
    private LocalizationService _locale;
    
    private BattleEnergyData _battleEnergyData;
    private PlayerScheduledPeriodicReward _battleEnergyPeriodicReward;
    private float _timeRemainingToRefillEnergy;

    public BattleEnergyViewModel()
    {
    }
    
    public override void OnHide()
    {
      MessageRouter.RemoveListener<PeriodicRewardMessage>(OnPeriodicRewardMessageReceived);

      base.OnHide();
    }

    public override void OnShow()
    {
      base.OnShow();
      
      RefreshTimeRemaining();
      MessageRouter.AddListener<PeriodicRewardMessage>(OnPeriodicRewardMessageReceived);
    }

    public override void SetData(object data)
    {
      base.SetData(data);
      
      // A direct cast, so data must be a BattleEnergyData. SetData must run before OnShow, because
      // RefreshTimeRemaining reads the periodic reward found here.
      _battleEnergyData = (BattleEnergyData) data;
      
      _battleEnergyPeriodicReward = BattleEnergiesManager.GetPeriodicByRewardId(_battleEnergyData.EnergyItemId);
    }
    
    private void OnPeriodicRewardMessageReceived(PeriodicRewardMessage obj)
    {
      RefreshTimeRemaining();
    }

    private void RefreshTimeRemaining()
    {
      var globalTimeFacade = ServiceFactory.Instance.Resolve<GlobalTimeFacade>();
      
      // The last update plus the reward period gives the time of the next refill: for example 1000
      // + 600 = 1600. GetDifferenceInSeconds then gives the seconds between that time and now.
      long nextRewardAmount = _battleEnergyPeriodicReward.LastUpdate + _battleEnergyPeriodicReward.GetGameItem<GIPeriodicReward>().RewardPeriod;
      _timeRemainingToRefillEnergy = globalTimeFacade.GetDifferenceInSeconds(nextRewardAmount);
    }
    
    [UsedImplicitly]
    private void Update()
    {
      // Counts down locally between messages, so the text can change every frame without querying
      // the time facade.
      _timeRemainingToRefillEnergy -= UnityEngine.Time.deltaTime;
    }

    [UsedImplicitly]
    private void LateUpdate()
    {
      if (_locale == null)
      {
        // Resolved lazily on the first LateUpdate and reused after that.
        _locale = ServiceFactory.Instance.Resolve<LocalizationService>(); 
      }
      
      // Truncated to whole seconds; at zero or below, "-" is shown instead of a time.
      RemainingTime.Value = _timeRemainingToRefillEnergy > 0.0f ? TimeFormat.FormatTime((int) _timeRemainingToRefillEnergy, _locale) : "-";
    }
  }

  public class BattleEnergyData
  {
    public string EnergyItemId;
  }
}
