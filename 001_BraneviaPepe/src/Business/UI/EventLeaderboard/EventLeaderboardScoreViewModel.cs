/*
 * Fills the two texts of one score rule. SetData casts its data to an EventLeaderboardScore,
 * resolves the localization service on first use and localizes both the rule's key and its score
 * text.
 */
using Branevia.Pepe.Core.PepePlatform.Model.EventLeaderboard;
using Branevia.Pepe.Common.MVVM;
using Frictionless;
using Branevia.Pepe.Common.Localization;

namespace Branevia.Pepe.Business.UI.EventLeaderboard
{
	public class EventLeaderboardScoreViewModel : ViewModel
	{
        public ViewModel.PropertyBinding<string> ScoreRuleText;
        public ViewModel.PropertyBinding<string> ScoreRuleAmount;
        public EventLeaderboardScoreViewModel()
		{
		}

        private LocalizationService _localizationService;

        public override void SetData(object data)
        {
            base.SetData(data);

            var score = data as EventLeaderboardScore;
            // Data of any other type leaves both bindings at their previous values.
            if (score == null)
                return;

            if ( _localizationService == null)
                _localizationService = ServiceFactory.Instance.Resolve<LocalizationService>();

            ScoreRuleText.Value = _localizationService.Localize(score.LocalizationKey);
           
            // ScoreText is passed through Localize as a key as well, rather than being shown as it
            // is.
            ScoreRuleAmount.Value = _localizationService.Localize(score.ScoreText);
        }
    }
}
