/*
 * Binds one character tile in the collection grid. SetData stores the character and clears
 * Unlocked, and each OnShow rebuilds the tile from it. Locked characters show unlock progress with
 * no quality or level, and unlocked ones show rank-up progress, quality and level. A null
 * character leaves the bindings as they were. Selecting the tile makes the facade select the
 * character and moves the UI to the stats state.
 */
using System.Text;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Manager.NotificationBadge;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM.Bindings.CommonData;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.CharactersCollection
{
	public class CollectionItemViewModel : ViewModel
	{
		
		/// <summary>
		/// Localization key for the max-rank label; as a serialized field it can be set per
		/// instance in the inspector.
		/// </summary>
		[SerializeField]
		private string _charScreenRankMax = "char_screen_rank_max";
		public PropertyBinding<GICharacter> GameItem;
		public PropertyBinding<string> GameItemName;
		public PropertyBinding<int> QualityIndex;
		public PropertyBinding<int> Level;
		public PropertyBinding<System.Collections.Generic.IEnumerable<string>> CanUpgrade;
		public PropertyBinding<bool> Unlocked;
        public PropertyBinding<bool> CanUnlock;
        public PropertyBinding<bool> CanRankUp;
		public PropertyBinding<string> Pieces;
		public PropertyBinding<Indexed2DValue> TazoIndex;

        public GameObject TazoButton;

		/// <summary>
		/// Reused for each pieces label; both setup paths clear it by setting Length to 0 before
		/// appending.
		/// </summary>
		private readonly StringBuilder _piecesStringBuilder;
		private CharacterDataInfo _character;
        
        public CollectionItemViewModel()
        {
            _piecesStringBuilder = new StringBuilder();
        }

		public override void SetData(object data)
		{
            _character = data as CharacterDataInfo;
            Unlocked.Value = false;
		}

		public override void OnShow()
		{
			base.OnShow();

			LoadTazo();
		}
        
        public void OnSelect()
        {
			ServiceFactory.Instance.Resolve<CollectionFacade>().SelectCharacter(_character.GameItem.Id);
            Branevia.UI.Base.UIManager.Instance.ChangeState("COLLECTION_STATS");
        }
        
		private void LoadTazo()
        {
            if (_character != null)
            {
                if (_character.Unlocked)
                {
                    SetupUnlockedCharacter();
                }
                else
                {
                    SetupLockedCharacter();
                }
            }
        }
        
		private void SetupLockedCharacter()
        {
            // Locked tiles show pieces toward unlocking, e.g. 4 of 10 gives "4/10".
            int requiredPieces = _character.PiecesToUnlock();

            _piecesStringBuilder.Length = 0;
            _piecesStringBuilder.Append(_character.Pieces).Append("/").Append(requiredPieces);
            // Badge value for this character from the notification tree, formatted into CanUpgrade
            // below.
            int value = NotificationBadgeManager.Instance.GetNotificationValue<CharacterNotificationBadgeNode>(_character.GameItem.Id);
            GameItem.Value = _character.GameItem;
            GameItemName.Value = _character.GameItem.Name;
            // Quality index -1 and level 0 mark a locked tile; each check writes only when the
            // value differs.
            if (QualityIndex.Value != -1)
            {
                QualityIndex.Value = -1;
            }
            if (Level.Value != 0)
            {
                Level.Value = 0;
            }
            CanUpgrade.Value = InGameNotificationUtils.FormatSingle(value);
            Unlocked.Value = false;
            CanUnlock.Value = _character.CanUnlock;
            CanRankUp.Value = false;
            Pieces.Value = _piecesStringBuilder.ToString();
            TazoIndex.Value = ServiceFactory.Instance.Resolve<CharacterFacade>().GetTazoIndex(_character);
        }
        
		private void SetupUnlockedCharacter()
        {
            // Pieces needed for the next quality; zero or less means max rank, where the label
            // becomes the localized max-rank text instead of a ratio.
            int requiredPieces = _character.PiecesToUpgradeQuality();

            _piecesStringBuilder.Length = 0;

            if (requiredPieces > 0)
            {
                _piecesStringBuilder.Append(_character.Pieces).Append("/").Append(requiredPieces.ToString());
            }
            else
            {
				LocalizationService localize = ServiceFactory.Instance.Resolve<LocalizationService>();
                _piecesStringBuilder.Append(localize.Localize(_charScreenRankMax));
            }

            // Quality is shifted down by one, so quality 1 becomes index 0 and quality 3 becomes
            // index 2, leaving -1 for locked tiles.
            int qualityIndex = _character.PlayerItem.Quality - 1;
            int level = _character.PlayerItem.Level;
            int value = NotificationBadgeManager.Instance.GetNotificationValue<CharacterNotificationBadgeNode>(_character.GameItem.Id);
            GameItem.Value = _character.GameItem;
            GameItemName.Value = _character.GameItem.Name;
            if (QualityIndex.Value != qualityIndex)
            {
                QualityIndex.Value = qualityIndex;
            }
            if (Level.Value != level)
            {
                Level.Value = level;
            }
            CanUpgrade.Value = InGameNotificationUtils.FormatSingle(value);
            Unlocked.Value = true;
            CanUnlock.Value = false;
            // At max rank requiredPieces is at most 0, so this stays false at any piece count.
            CanRankUp.Value = requiredPieces > 0 && _character.Pieces >= requiredPieces;
            Pieces.Value = _piecesStringBuilder.ToString();
            TazoIndex.Value = ServiceFactory.Instance.Resolve<CharacterFacade>().GetTazoIndex(_character);
        }
	}
}
