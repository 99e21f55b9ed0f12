/*
 * Asks for a character's stats tooltip at a Transform and gives the list of buffs to show.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.Data;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.NewPrank
{
    public struct ShowStatsTooltipMessage
    {
        public string CharacterId;
        public Transform Target;
        public List<BuffData> BuffData;
    }
}
