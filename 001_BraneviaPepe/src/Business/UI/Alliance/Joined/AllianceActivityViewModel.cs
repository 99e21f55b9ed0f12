/*
 * Switches an alliance activity panel between a leaderboard event view and a crate view, chosen by
 * the runtime type of the data.
 */
using Branevia.Pepe.Business.Gameplay.Inventory.LiveOps;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Model.EventLeaderboard;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Alliance.Joined
{
    public class AllianceActivityViewModel : ViewModel
    {
        [SerializeField] private AllianceCrateActivityViewModel _allianceCrate;
        [SerializeField] private AllianceLeaderboardEventViewModel _allianceLeaderboard;

        public PropertyBinding<bool> IsAllianceCrate;

        /// <summary>
        /// EventLeaderboardInfo goes to the leaderboard view. Any other data, null included, sets
        /// IsAllianceCrate to true, but only a PlayerItemAllianceEvent is passed on to the crate
        /// view.
        /// </summary>
        public override void SetData(object data)
        {
            if (data is EventLeaderboardInfo)
            {
                IsAllianceCrate.Value = false;
                _allianceLeaderboard.SetData(data);
            }
            else
            {
                IsAllianceCrate.Value = true;
                if (data is PlayerItemAllianceEvent)
                {
                    _allianceCrate.SetData(data);
                }
            }
        }
    }
}
