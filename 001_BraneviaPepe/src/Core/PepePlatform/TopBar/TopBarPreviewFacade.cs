/*
 * Gives the top bar one entry point for inventory-driven currency and level previews and for the
 * two battle-energy displays. Each call is forwarded to a TopBarPreviewSystem or a
 * BattleEnergiesManager it owns. The preview system is filled from the inventory at construction,
 * so the getters have values before any explicit update.
 */
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.TopBar.BattleEnergies;

namespace Branevia.Pepe.Core.PepePlatform.TopBar
{
    public class TopBarPreviewFacade
    {
        private readonly TopBarPreviewSystem _previewSystem;
        private readonly BattleEnergiesManager _battleEnergiesManager;

        public TopBarPreviewFacade()
        {
            var inventoryFacade = Frictionless.ServiceFactory.Instance.Resolve<InventoryFacade>();
            _previewSystem = new TopBarPreviewSystem(inventoryFacade);
            _previewSystem.UpdateFromInventory();

            _battleEnergiesManager = new BattleEnergiesManager();
        }
        
        /// <summary>
        /// Subscriptions go straight to the preview system's event, so handlers are held there
        /// rather than by this facade.
        /// </summary>
        public event System.Action<List<UIRewardType>> OnPreviewChanged
        {
            add { _previewSystem.OnPreviewChangedEvent += value; }
            remove { _previewSystem.OnPreviewChangedEvent -= value; }
        }
        
        public void UpdateFromInventory()
        {
            _previewSystem.UpdateFromInventory();
        }
        
        public void ResetPreviews()
        {
            _previewSystem.ResetPreviews();
        }
        
        public int Tickets => _previewSystem.Tickets;
        public int GoldenTickets => _previewSystem.GoldenTickets;
        public int PlayerLevel => _previewSystem.PlayerLevel;
        public float LevelExperience => _previewSystem.LevelExperience;
        public int Gold => _previewSystem.Gold;
        public int Gem => _previewSystem.Gem;
        public int Trophy => _previewSystem.Trophy;
        public int Energy => _previewSystem.Energy;
        public int CampaignEnergy => _previewSystem.CampaignEnergy;
        public int TotalBattleEnergy => _previewSystem.TotalBattleEnergy;
        public int TotalCampaignEnergy => _previewSystem.TotalCampaignEnergy;
        public int MaxLevel => _previewSystem.MaxLevel;

        public void UpdateDailyEnergy(string tokenId, int available, int total)
        {
            _battleEnergiesManager.UpdateDailyEnergy(tokenId, available, total);
        }
        
        public void UpdateCampaignEnergy(string tokenId, int available, int total)
        {
            _battleEnergiesManager.UpdateCampaignEnergy(tokenId, available, total);
        }

        /// <summary>
        /// Returns the live item, whose Value follows later updates and timer ticks.
        /// </summary>
        public BattleEnergyItem GetDailyEnergyItem()
        {
            return _battleEnergiesManager.DailyEnergyItem;
        }

        public BattleEnergyItem GetCampaignEnergyItem()
        {
            return _battleEnergiesManager.CampaignEnergyItem;
        }

        /// <summary>
        /// The countdown subtracts Time.deltaTime on each call, so it keeps real time only when
        /// called once per frame.
        /// </summary>
        public void UpdateEnergyTimer()
        {
            _battleEnergiesManager.UpdateEnergyTimer();
        }

        /// <summary>
        /// Shows the selected chapter's remaining challenge completions over its allowed count,
        /// such as "2/5", or "0/0" when no chapter is selected.
        /// </summary>
        public string GetChallengeEnergy()
        {
            var currentChapter = Frictionless.ServiceFactory.Instance.Resolve<BattleModeFacade>().SelectedChapter;
            return currentChapter != null
                ? $"{currentChapter.ChallengeRemainingCompletions}/{currentChapter.GameItem.AllowedCompletions}"
                : "0/0";
        }
    }
}
