using Branevia.Pepe.Business.Gameplay.TownRaid;
using Branevia.Pepe.Business.UI.Bank;

namespace Branevia.Pepe.Business.UI.Prank
{
    /// <summary>
    /// Slot button for one attacker of the set-attackers screen; data that is no character (null, or a UI state's data) empties the slot.
    /// </summary>
    public class AttackerButtonViewModel : CharacterButtonViewModel
    {
        public override void SetData(object data)
        {
            var charRaidAttribs = data as BaseTownRaidCharAttribs;
            if (!SetCharacterButtonData(charRaidAttribs))
            {
                return;
            }
            InitializeBindingsWithCharRaidAttribs(charRaidAttribs);
        }
    }
}
