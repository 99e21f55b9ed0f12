using Branevia.Pepe.Business.Gameplay.TownRaid;
using Branevia.Pepe.Business.UI.Bank;

namespace Branevia.Pepe.Business.UI.Prank
{
    /// <summary>
    /// Slot button for one attacker of the set-attackers screen; null data empties the slot.
    /// </summary>
    public class AttackerButtonViewModel : CharacterButtonViewModel
    {
        public override void SetData(object data)
        {
            if (!SetCharacterButtonData(data))
            {
                return;
            }
            InitializeBindingsWithCharRaidAttribs(data as BaseTownRaidCharAttribs);
        }
    }
}
