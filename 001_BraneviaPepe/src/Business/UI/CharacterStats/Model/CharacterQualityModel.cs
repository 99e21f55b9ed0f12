/*
 * Derives the piece-progress display for a character's quality. An unlocked character uses the
 * pieces needed to upgrade quality, and a locked one uses the pieces needed to unlock. The owned
 * count, needed count, maxed flag and proportion are a snapshot that the constructor and Refresh
 * take. HasEnoughCharacterPieces, IsUnlocked and the gold cost read the character data live.
 */
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Common.Localization;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.CharacterStats.Model
{
	public class CharacterQualityModel
	{
		private readonly LocalizationService _localization;
		private readonly CharacterDataInfo _charInfo;
		 
		private int _characterPiecesOwned;
		private int _characterPiecesNeeded;
		private bool _qualityIsMaxedOut;
		private float _characterPiecesProportion;

		public CharacterQualityModel(CharacterDataInfo charInfo)
		{
			_localization = ServiceFactory.Instance.Resolve<LocalizationService>();
			_charInfo = charInfo;
			Initialize();
		}
		
		private void Initialize()
		{
			_characterPiecesOwned = _charInfo.Pieces;
			_characterPiecesNeeded = _charInfo.Unlocked ? _charInfo.PiecesToUpgradeQuality() : _charInfo.PiecesToUnlock();
			// A negative needed count marks the quality as maxed. Example: 30 owned of 50 needed
			// gives 0.6, 80 owned is clamped to 1, and -1 needed gives maxed with a proportion of
			// 1.
			_qualityIsMaxedOut = _characterPiecesNeeded < 0;
			_characterPiecesProportion = _qualityIsMaxedOut ? 
				1 : Mathf.Clamp01((float) _characterPiecesOwned / _characterPiecesNeeded);
		}
		
		public void Refresh()
		{
			Initialize();
		}

		public float CharacterPiecesProportion {
			get { return _characterPiecesProportion; }
		}
		
		public string CharacterPiecesLabel
		{
			get
			{
				return _qualityIsMaxedOut ? 
					_localization.Localize("quality_max") : 
					string.Format("{0}/{1} {2}", _characterPiecesOwned, _characterPiecesNeeded, _localization.Localize("pieces"));
			}
		}

		public bool HasEnoughCharacterPieces
		{
			// Compares the live piece count to the snapshot needed count, so a negative needed
			// count always passes; CanUpgradeQuality therefore also checks the maxed flag.
			get { return _charInfo.Pieces >= _characterPiecesNeeded; }
		}

		public bool CanUpgradeQuality
		{
			get { return HasEnoughCharacterPieces && !_qualityIsMaxedOut; }
		}

		public bool IsUnlocked
		{
			get { return _charInfo.Unlocked; }
		}

		public int QualityUpGoldCost
		{
			get { return _charInfo.Unlocked ? _charInfo.GoldToUpgradeQuality() : 0; }
		}

		public bool QualityUpHasGoldCost
		{
			get { return QualityUpGoldCost > 0; }
		}

		public int CharacterPiecesOwned
		{
			get { return _characterPiecesOwned; }
		}

		public int CharacterPiecesNeeded
		{
			get { return _characterPiecesNeeded; }
		}

		public bool IsAtMaxQuality
		{
			// Max quality requires the character to be unlocked, a full proportion and no further
			// pieces needed.
			get { return _charInfo.Unlocked && CharacterPiecesProportion >= 1 && CharacterPiecesNeeded <= 0; }
		}
	}
}
