/*
 * Potion list held by a character; adding a potion notifies through the owning character, since
 * this class is not observable itself.
 */
using System.Collections.Generic;

namespace Branevia.Pepe.Common.MVVM.BindingModel.Test
{
    public class XpPotionData
    {
        private readonly CharacterModelBinding _owner;

        public List<XpPotionModelBinding> AvailableXpPotions;

        public XpPotionData(CharacterModelBinding owner)
        {
            _owner = owner;
            AvailableXpPotions = new List<XpPotionModelBinding>();
        }

        public void AddNewXpPotion()
        {
            AvailableXpPotions.Add(new XpPotionModelBinding());
            _owner.NotifyChanges();
        }
    }
}
