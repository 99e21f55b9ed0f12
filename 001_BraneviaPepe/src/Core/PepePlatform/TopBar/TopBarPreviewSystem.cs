/*
 * Holds the numbers shown in the top bar: currencies, tickets, energy, level, XP fraction and max
 * level. These numbers can be held and counted up step by step while rewards are shown. Inventory
 * messages copy each value from InventoryFacade unless that type is in preview mode. A
 * HUDInfoPreviewMessage opens a preview for a type and records its starting value. Each
 * HUDInfoConfirmationMessage closes one open preview and adds its amount, so the shown value grows
 * with each confirmation. Inventory refreshes raise OnPreviewChangedEvent and a
 * PreviewChangedMessage, while confirmations raise only the message.
 */
using System;
using System.Collections.Generic;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.UI;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;

namespace Branevia.Pepe.Core.PepePlatform.TopBar
{
    public class TopBarPreviewSystem
    {
        private readonly InventoryFacade _inventory;

        /// <summary>
        /// Number of open previews per type; above zero, inventory messages leave that type's shown
        /// value alone.
        /// </summary>
        private readonly Dictionary<UIRewardType, int> _previewMode = new Dictionary<UIRewardType, int>();
        /// <summary>
        /// Value shown when the first of a run of overlapping previews opened.
        /// </summary>
        private readonly Dictionary<UIRewardType, float> _previewStartingValues = new Dictionary<UIRewardType, float>();
        /// <summary>
        /// Sum of amounts confirmed since that starting value was taken.
        /// </summary>
        private readonly Dictionary<UIRewardType, float> _previewTotalValues = new Dictionary<UIRewardType, float>();

        /// <summary>
        /// XP within the current level, used as the starting value for XP previews; it comes from
        /// the inventory and moves forward when the last open XP preview is confirmed.
        /// </summary>
        private int _previewStartingCurrentXp;

        /// <summary>
        /// Level target XP captured when an XP preview starts, so every step of one preview divides
        /// by the same target.
        /// </summary>
        private int _previewStartingTargetLevelXp;

        public TopBarPreviewSystem(InventoryFacade inventoryFacade)
        {
            _inventory = inventoryFacade;

            MessageRouter.AddListener<InventoryItemsMessage>(OnInventoryItemsMessage);
            MessageRouter.AddListener<HUDInfoPreviewMessage>(HandleHudInfoPreviewMessage);
            MessageRouter.AddListener<HUDInfoConfirmationMessage>(HandleHudInfoConfirmationMessage);
        }

        public int Tickets { get; private set; }
        public int GoldenTickets { get; private set; }
        public int PlayerLevel { get; private set; }
        public float LevelExperience { get; private set; }
        public int Gold { get; private set; }
        public int Trophy { get; private set; }
        public int Gem { get; private set; }
        public int Energy { get; private set; }
        public int CampaignEnergy { get; private set; }
        public int TotalBattleEnergy { get; private set; }
        public int TotalCampaignEnergy { get; private set; }
        public int MaxLevel { get; private set; }

        public event Action<List<UIRewardType>> OnPreviewChangedEvent;

        /// <summary>
        /// The message only says which items changed; every value shown is read back from
        /// InventoryFacade rather than from the item. One item can match several checks, and
        /// several items with the same id add the same type to updatedList more than once.
        /// </summary>
        private void OnInventoryItemsMessage(InventoryItemsMessage pMessage)
        {
            var hasChanged = false;
            var updatedList = new List<UIRewardType>();

            for (var i = 0; i < pMessage.Items.Count; i++)
            {
                var playerItem = pMessage.Items[i];

                if (playerItem.ItemId == _inventory.Currency.TrophyId && !IsPreviewModeActive(UIRewardType.Trophy))
                {
                    hasChanged = true;
                    updatedList.Add(UIRewardType.Trophy);
                    Trophy = _inventory.Currency.Trophy;
                }

                if (playerItem.ItemId == _inventory.Currency.GoldId && !IsPreviewModeActive(UIRewardType.Gold))
                {
                    hasChanged = true;
                    updatedList.Add(UIRewardType.Gold);
                    Gold = _inventory.Currency.Gold;
                }

                if (playerItem.ItemId == _inventory.Currency.GemId && !IsPreviewModeActive(UIRewardType.Gem))
                {
                    hasChanged = true;
                    updatedList.Add(UIRewardType.Gem);
                    Gem = _inventory.Currency.Gem;
                }

                if (playerItem.ItemId == _inventory.Token.TickedId && !IsPreviewModeActive(UIRewardType.Ticket))
                {
                    hasChanged = true;
                    updatedList.Add(UIRewardType.Ticket);
                    Tickets = _inventory.Token.Tickets;
                }

                if (playerItem.ItemId == _inventory.Token.GoldenTickedId && !IsPreviewModeActive(UIRewardType.GoldenTicket))
                {
                    hasChanged = true;
                    updatedList.Add(UIRewardType.GoldenTicket);
                    GoldenTickets = _inventory.Token.GoldenTickets;
                }

                if (playerItem.ItemId == _inventory.Token.BattleEnergyId && !IsPreviewModeActive(UIRewardType.Energy))
                {
                    hasChanged = true;
                    updatedList.Add(UIRewardType.Energy);
                    Energy = _inventory.Token.BattleEnergy;
                }

                if (playerItem.ItemId == _inventory.Token.CampaignEnergyId && !IsPreviewModeActive(UIRewardType.CampaignEnergy))
                {
                    hasChanged = true;
                    updatedList.Add(UIRewardType.CampaignEnergy);
                    CampaignEnergy = _inventory.Token.CampaignEnergy;
                }

                // XP refreshes on the account experience id or on any item of the Experience type.
                if ((playerItem.ItemId == _inventory.PlayerExperience.AccountExpId ||
                     playerItem.Type == Business.Gameplay.Inventory.Enumerations.EPlayerItemType.Experience) &&
                    !IsPreviewModeActive(UIRewardType.XP))
                {
                    hasChanged = true;
                    updatedList.Add(UIRewardType.XP);
                    PlayerLevel = _inventory.PlayerExperience.Level;
                    _previewStartingCurrentXp = _inventory.PlayerExperience.CurrentLevelXp;
                    var targetLevelXp = _inventory.PlayerExperience.TargetLevelXp;

                    UpdateExpValue(targetLevelXp);
                }

                // The energy totals and max level are compared on every item whatever the preview
                // state, and they set hasChanged without adding a type to updatedList.
                if (TotalBattleEnergy != _inventory.PlayerExperience.BattleEnergyTotal)
                {
                    hasChanged = true;
                    TotalBattleEnergy = _inventory.PlayerExperience.BattleEnergyTotal;
                }

                if (TotalCampaignEnergy != _inventory.PlayerExperience.CampaignEnergyTotal)
                {
                    hasChanged = true;
                    TotalCampaignEnergy = _inventory.PlayerExperience.CampaignEnergyTotal;
                }

                if (MaxLevel != _inventory.PlayerExperience.MaxLevel)
                {
                    hasChanged = true;
                    MaxLevel = _inventory.PlayerExperience.MaxLevel;
                }
            }

            // Nothing is announced when no value changed; the list can be empty when only totals
            // or max level moved.
            if (hasChanged)
            {
                RaisePreviewChangedEvent(updatedList);

                MessageRouter.RaiseMessage(new PreviewChangedMessage { ItemsList = updatedList });
            }
        }

        /// <summary>
        /// Sets LevelExperience to the fraction of the level bar from inventory values: 1 at max
        /// level or when the target is 0, otherwise current over target, so 30 of 120 gives 0.25.
        /// UpdateLevelExperienceMessage is raised in every case.
        /// </summary>
        private void UpdateExpValue(int targetLevel)
        {
            if (_inventory.PlayerExperience.MaxLevel <= _inventory.PlayerExperience.Level ||
                _inventory.PlayerExperience.TargetLevelXp == 0)
                LevelExperience = 1f;
            else
                LevelExperience = targetLevel == 0
                    ? 0f
                    : (float)_inventory.PlayerExperience.CurrentLevelXp /
                      _inventory.PlayerExperience.TargetLevelXp;

            MessageRouter.RaiseMessage(new UpdateLevelExperienceMessage());
        }

        /// <summary>
        /// Copies every value from the inventory regardless of open previews and raises no preview
        /// event; only UpdateExpValue sends its message.
        /// </summary>
        public void UpdateFromInventory()
        {
            Gold = _inventory.Currency.Gold;
            Gem = _inventory.Currency.Gem;
            Trophy = _inventory.Currency.Trophy;
            Tickets = _inventory.Token.Tickets;
            GoldenTickets = _inventory.Token.GoldenTickets;
            Energy = _inventory.Token.BattleEnergy;
            CampaignEnergy = _inventory.Token.CampaignEnergy;
            TotalBattleEnergy = _inventory.PlayerExperience.BattleEnergyTotal;
            TotalCampaignEnergy = _inventory.PlayerExperience.CampaignEnergyTotal;
            MaxLevel = _inventory.PlayerExperience.MaxLevel;
            PlayerLevel = _inventory.PlayerExperience.Level;
            _previewStartingCurrentXp = _inventory.PlayerExperience.CurrentLevelXp;
            var targetLevelXp = _inventory.PlayerExperience.TargetLevelXp;

            UpdateExpValue(targetLevelXp);
        }

        private void HandleHudInfoPreviewMessage(HUDInfoPreviewMessage message)
        {
            // Unknown types are never previewed.
            if (message.PreviewType == UIRewardType.Unknown) return;

            if (!_previewMode.ContainsKey(message.PreviewType))
            {
                // The three dictionaries get their keys together, so once the count exists the
                // start and total lookups below always find their type.
                _previewMode.Add(message.PreviewType, 0);
                _previewStartingValues.Add(message.PreviewType, 0);
                _previewTotalValues.Add(message.PreviewType, 0);
            }

            // The start is captured only when no preview of this type is open, so overlapping
            // previews share one start. Example: Gold 100, two previews opened, confirmations of
            // 20 and 30 show 120 and then 150.
            if (_previewMode[message.PreviewType] <= 0)
            {
                _previewStartingValues[message.PreviewType] = UIRewardToCurrentValue(message.PreviewType);
                _previewTotalValues[message.PreviewType] = 0;
                if (message.PreviewType == UIRewardType.XP)
                    _previewStartingTargetLevelXp = _inventory.PlayerExperience.TargetLevelXp;
            }

            _previewMode[message.PreviewType]++;
        }

        private int UIRewardToCurrentValue(UIRewardType type)
        {
            switch (type)
            {
                case UIRewardType.Gold: return Gold;
                case UIRewardType.Gem: return Gem;
                case UIRewardType.Trophy: return Trophy;
                case UIRewardType.Ticket: return Tickets;
                case UIRewardType.GoldenTicket: return GoldenTickets;
                case UIRewardType.Energy: return Energy;
                case UIRewardType.CampaignEnergy: return CampaignEnergy;
                // For XP the starting value is XP within the level, not the bar fraction.
                case UIRewardType.XP: return _previewStartingCurrentXp;
                default: return 0;
            }
        }

        private void HandleHudInfoConfirmationMessage(HUDInfoConfirmationMessage message)
        {
            // A confirmation without an open preview for its type is ignored and changes no value.
            if (!_previewMode.ContainsKey(message.PreviewType) ||
                _previewMode[message.PreviewType] <= 0) return;

            _previewMode[message.PreviewType]--;
            _previewTotalValues[message.PreviewType] += message.Amount;
            // The float sum is cast to int per type below, which drops any fractional part.
            var totalValue = _previewStartingValues[message.PreviewType] + _previewTotalValues[message.PreviewType];

            switch (message.PreviewType)
            {
                case UIRewardType.Gold:
                    Gold = (int)totalValue;
                    break;
                case UIRewardType.Gem:
                    Gem = (int)totalValue;
                    break;
                case UIRewardType.Trophy:
                    Trophy = (int)totalValue;
                    break;
                case UIRewardType.Ticket:
                    Tickets = (int)totalValue;
                    break;
                case UIRewardType.GoldenTicket:
                    GoldenTickets = (int)totalValue;
                    break;
                case UIRewardType.Energy:
                    Energy = (int)totalValue;
                    break;
                case UIRewardType.CampaignEnergy:
                    CampaignEnergy = (int)totalValue;
                    break;
                case UIRewardType.XP:
                {
                    // At max level the bar is shown full and the XP starting point is left
                    // unchanged.
                    if (MaxLevel <= PlayerLevel)
                    {
                        LevelExperience = 1;
                    }
                    else
                    {
                        // Example: start XP 30, confirmed 60 and captured target 120 give 90 / 120
                        // = 0.75.
                        LevelExperience = _previewStartingTargetLevelXp == 0
                            ? 0f
                            : totalValue / _previewStartingTargetLevelXp;

                        // After the last open XP preview is confirmed, the summed XP becomes the
                        // start for the next preview.
                        if (_previewMode[message.PreviewType] <= 0)
                            _previewStartingCurrentXp = (int)totalValue;
                    }

                    break;
                }
            }

            // Confirmations announce only their own type, through the message router;
            // OnPreviewChangedEvent is not raised here.
            MessageRouter.RaiseMessage(new PreviewChangedMessage { ItemsList = new List<UIRewardType> { message.PreviewType } });
        }

        private bool IsPreviewModeActive(UIRewardType type)
        {
            return _previewMode.ContainsKey(type) && _previewMode[type] > 0;
        }

        /// <summary>
        /// Drops every preview count, so all types follow inventory messages again; the shown
        /// values stay until the next inventory message or UpdateFromInventory.
        /// </summary>
        public void ResetPreviews()
        {
            _previewMode.Clear();
            _previewStartingValues.Clear();
            _previewTotalValues.Clear();
        }

        /// <summary>
        /// Public, so callers outside the inventory path can raise the event; it does nothing when
        /// there are no subscribers.
        /// </summary>
        public void RaisePreviewChangedEvent(List<UIRewardType> rewards)
        {
            OnPreviewChangedEvent?.Invoke(rewards);
        }
    }
}
