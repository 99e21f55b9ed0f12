/*
 * One row of an alliance activity ranking. Rank numbers come from two static counters shared by
 * every row rather than from the score. Each row takes the next position the first time it shows
 * with data, and the counters reset once every shown row is hidden.
 */
using System;
using Branevia.Pepe.Business.Gameplay.Inventory.LiveOps.Alliance;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.Util.UI;

namespace Branevia.Pepe.Business.UI.Alliance.Joined
{
    public class JoinedAllianceActivityRankingEntryViewModel : ViewModel
    {
        private PlayerScore _playerScore;
        public new PropertyBinding<string> Name;
        public new PropertyBinding<int> Level;
        public new PropertyBinding<int> Pts;
        public new PropertyBinding<int> Ranking;
        public new PropertyBinding<bool> Medal;
        
        /// <summary>
        /// The last rank handed out, shared by all rows.
        /// </summary>
        private static int _rankPos;

        // Number of entries currently shown.
        private static int _shownCount;

        public override void SetData(object data)
        {
            _playerScore = data as PlayerScore;
        }

        public override void OnShow()
        {
            base.OnShow();
            _shownCount++;
            
            if (_playerScore != null)
            {
                Name.Value = _playerScore.Name;
                Level.Value = _playerScore.Level;
                Pts.Value = _playerScore.Score;

                // A rank is assigned once per instance, so a row shown again keeps its number.
                // Rows shown in order get 1, 2 and 3 with a medal, and the fourth gets 4 without
                // one.
                if (Ranking.Value == 0)
                {
                    Ranking.Value = ++_rankPos;
                    Medal.Value = Ranking.Value < 4;
                }
            }
        }
        
        public override void OnHide()
        {
            base.OnHide();
            // Hiding the last shown entry resets the shared counter for the next list.
            if (--_shownCount <= 0)
            {
                _shownCount = 0;
                _rankPos = 0;
            }
        }

        public void OnPlayerNamePressed()
        {
            Tuple<string, Action> data =
                new Tuple<string, Action>(_playerScore.Id,
                    UIManagerUtils.CreateChangeToCurrentStateAction(1));
          Branevia.UI.Base.UIManager.Instance.ChangeState("PLAYER_PROFILE", data);
        }
    }
}
