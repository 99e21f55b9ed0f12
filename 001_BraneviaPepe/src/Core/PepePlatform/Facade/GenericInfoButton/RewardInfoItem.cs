using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Pepe.Client.Services.Transport.InfoButton;

namespace Branevia.Pepe.Core.PepePlatform.Facade.GenericInfoButton
{
    /// <summary>
    /// One entry of a reward's contents: the drop (item and amount range), its weight among the
    /// entries of its group, and the text key and icon that stand for it. An entry whose id names
    /// no game item is a group of items, shown by its text key and icon.
    /// </summary>
    public class RewardInfoItem
    {
        public RewardDrop Drop { get; private set; }
        public string DescriptionKey { get; private set; }
        public string Icon { get; private set; }
        public int Weight { get; private set; }
        public bool IsGroup { get; private set; }

        public RewardInfoItem(TRewardItem item, GameItemFacade gameItemFacade)
        {
            Drop = new RewardDrop
            {
                ItemId = item.GameItemId,
                Min = item.Min,
                Max = item.Max,
                IsSpecial = item.Special
            };
            DescriptionKey = item.DescriptionKey;
            Icon = item.Icon;
            Weight = item.Weight;
            IsGroup = string.IsNullOrEmpty(item.GameItemId) || gameItemFacade.GetGameItemById(item.GameItemId) == null;
        }
    }
}
