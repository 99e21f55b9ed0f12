/*
 * Builds the text for one group of reward chances in the info popup: a localized title and one
 * line per reward. SetData takes a RewardInfoChanceGroup, formats each entry of its Odds with the
 * drop-chance pattern into a shared static StringBuilder, and then sets Title and OddString. Null
 * data clears only OddString, and so does OnHide.
 */
using System;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade.GenericInfoButton;
using Frictionless;
using System.Text;

namespace Branevia.Pepe.Business.UI.InfoPopup
{
    public class RewardChanceGroupViewModel : ViewModel
    {
        public PropertyBinding<string> Title;
        public PropertyBinding<string> OddString;
        /// <summary>
        /// Static, so every instance of this view model shares one builder. Its text is valid only
        /// until the next SetData call.
        /// </summary>
        private static StringBuilder _strBuilder;

        public string OddStringLocalizationKey = "info_button_drop_chance";
        public string PossibleTitleKey = "info_button_gacha_possible_rwd";
        public string GuaranteedTitleKey = "store_product_popup_guaranteed_rewards";
        public string OneGuaranteedTitleKey = "info_button_guaranteed_one";
        public string JackpotitleKey = "info_button_gacha_jackpot";




        #region LIFE_CYCLE
        public RewardChanceGroupViewModel() : base() { }
        #endregion

        #region UTILS
        /// <summary>
        /// Gets the display name in one of two ways. If the drop resolves to a game item, the key
        /// is that item's Name plus "_name". If not, the item's DescriptionKey is localized.
        /// </summary>
        private string GetRewardChanceString(RewardInfoChance reward, LocalizationService localizationService)
        {
            var itemName = reward.Item.Drop.GetGameItem() == null ? localizationService.Localize(reward.Item.DescriptionKey) :
                                                                      localizationService.Localize(reward.Item.Drop.GetGameItem().Name + "_name");

            string oddString = localizationService.Localize(OddStringLocalizationKey);
            // The pattern gets Min as {0}, the name as {1}, Max as {2} and Chance with two
            // decimals as {3}. For example, a chance of 12.5 becomes "12.50".
            return string.Format(oddString, reward.Min, itemName, reward.Max, reward.Chance.ToString("0.00"));
        }

        /// <summary>
        /// Picks the title key for the group type, with one case for each of the four named group
        /// types, and returns its localized text.
        /// </summary>
        private string GetTitleFromGroupType(RewardInfoChanceType group, LocalizationService localizationService)
        {
            string key;
            switch (group)
            {
                case RewardInfoChanceType.Possible:
                    key = PossibleTitleKey;
                    break;
                case RewardInfoChanceType.Guaranteed:
                    key = GuaranteedTitleKey;
                    break;
                case RewardInfoChanceType.OneGuaranteed:
                    key = OneGuaranteedTitleKey;
                    break;
                case RewardInfoChanceType.Jackpot:
                    key = JackpotitleKey;
                    break;
                default:
                    key = String.Empty;
                    break;
            }
            return localizationService.Localize(key);
        }
        #endregion

        #region API
        public override void SetData(object data)
        {
            if (data == null)
            {
                OddString.Value = string.Empty;
                return;
            }

            // The first call creates the builder. Later calls empty it, so lines from the previous
            // group don't carry over.
            if (_strBuilder == null)
                _strBuilder = new StringBuilder();
            else
                _strBuilder.Remove(0, _strBuilder.Length);

            var odd = data as RewardInfoChanceGroup;

            var localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();
            for (int i = 0; i < odd.Odds.Count; i++)
            {
                // AppendLine ends each entry with a newline, the last one included.
                _strBuilder.AppendLine(GetRewardChanceString(odd.Odds[i], localizationService));
            }

            Title.Value = GetTitleFromGroupType(odd.GroupType, localizationService);
            OddString.Value = _strBuilder.ToString();
        }

        public override void OnHide()
        {
            // Title keeps its value; only the chance text is cleared.
            OddString.Value = string.Empty;
        }

        #endregion
    }
}
