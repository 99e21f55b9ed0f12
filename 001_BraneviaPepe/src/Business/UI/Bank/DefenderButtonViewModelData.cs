/*
 * Carries one defender's raid attributes into DefenderButtonViewModel.SetData.
 */
using Branevia.Pepe.Business.Gameplay.TownRaid;

namespace Branevia.Pepe.Business.UI.Bank
{
    public class DefenderButtonViewModelData
    {
        public BaseTownRaidCharAttribs TownRaidCharacterAttribs;
    }
}
